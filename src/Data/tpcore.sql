-- Creates the tpcore tables that TropcialCoreDb.ssdl describes, with the lookup rows the code fixes:
-- the stages of Domain.ManifestStage.Stage and the manifest types 1, 2 and 3 (M, S and H on export).
CREATE TABLE [dbo].[manifest_stage] (
    [manifest_stage_id] INT NOT NULL PRIMARY KEY,
    [stage_name] NVARCHAR(50) NULL
);

CREATE TABLE [dbo].[manifest_type] (
    [m_type_id] INT NOT NULL PRIMARY KEY,
    [name] NVARCHAR(50) NULL
);

CREATE TABLE [dbo].[role] (
    [role_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [role_name] NVARCHAR(50) NULL
);

CREATE TABLE [dbo].[user] (
    [username] NVARCHAR(50) NOT NULL PRIMARY KEY,
    [password] NVARCHAR(200) NULL,
    [role_id] INT NULL REFERENCES [dbo].[role] ([role_id]),
    [first_name] NVARCHAR(50) NULL,
    [last_name] NVARCHAR(50) NULL,
    [email] NVARCHAR(100) NULL,
    [mobile] NVARCHAR(50) NULL,
    [reset_token] NVARCHAR(200) NULL,
    [enabled] BIT NULL
);

CREATE TABLE [dbo].[manifest] (
    [manifest_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [date_created] DATETIME NULL,
    [title] NVARCHAR(100) NULL,
    [created_by] NVARCHAR(50) NULL,
    [prepared_by] NVARCHAR(50) NULL,
    [approved_by] NVARCHAR(50) NULL,
    [stage_id] INT NULL REFERENCES [dbo].[manifest_stage] ([manifest_stage_id]),
    [awb] NVARCHAR(50) NULL,
    [pak_date] DATETIME NULL,
    [ship_date] DATETIME NULL,
    [total_weight] DECIMAL(18,2) NULL,
    [total_volumtic_wieght] DECIMAL(18,2) NULL,
    [total_value] DECIMAL(18,2) NULL,
    [m_type_id] INT NULL REFERENCES [dbo].[manifest_type] ([m_type_id])
);

CREATE TABLE [dbo].[package] (
    [package_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [manifest_id] INT NULL REFERENCES [dbo].[manifest] ([manifest_id]),
    [skybox] INT NULL,
    [tracking_number] NVARCHAR(100) NULL,
    [description] NVARCHAR(255) NULL,
    [shipper] NVARCHAR(100) NULL,
    [pieces] INT NULL,
    [weight] DECIMAL(18,2) NULL,
    [value] DECIMAL(18,2) NULL,
    [value_ttd] DECIMAL(18,2) NULL,
    [date_recieved] DATETIME NOT NULL,
    [duty] DECIMAL(18,2) NULL,
    [vat] DECIMAL(18,2) NULL,
    [opt] DECIMAL(18,2) NULL,
    [fuel_fee] DECIMAL(18,2) NULL,
    [brokerage_fee] DECIMAL(18,2) NULL,
    [freight] DECIMAL(18,2) NULL,
    [insurance] DECIMAL(18,2) NULL,
    [container_no] INT NULL,
    [container_type] NVARCHAR(20) NULL,
    [shipping_fee] DECIMAL(18,2) NULL
);

CREATE TABLE [dbo].[customer] (
    [customer_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [skybox] INT NULL,
    [first_name] NVARCHAR(100) NULL,
    [last_name] NVARCHAR(100) NULL,
    [company] NVARCHAR(100) NULL,
    [region_id] INT NULL,
    [email] NVARCHAR(100) NULL,
    [mobile] NVARCHAR(50) NULL,
    [home_tel] NVARCHAR(50) NULL,
    [office_tel] NVARCHAR(50) NULL,
    [date_created] DATETIME NULL,
    [tag] INT NULL,
    [is_business] BIT NULL,
    [name] NVARCHAR(200) NULL,
    [pickup] NVARCHAR(100) NULL
);

INSERT INTO [dbo].[manifest_stage] ([manifest_stage_id], [stage_name]) VALUES
    (1, N'Open'), (2, N'Closed'), (3, N'Verified'), (4, N'Broker'), (5, N'DutiesConfirmed'), (6, N'Delivered');

INSERT INTO [dbo].[manifest_type] ([m_type_id], [name]) VALUES
    (1, N'M'), (2, N'S'), (3, N'H');
