/*
 * Moves package data between the data entity, the domain Package and a flat string dictionary
 * whose keys match the PackageDTO member names. Rows become domain objects field by field, and
 * domain edits are written back onto an existing row. New rows are built with a receive timestamp.
 * The dictionary path parses every value from text and decides whether a package is in a bag or on
 * a skid by which key is present.
 */
using Prodigysoft.Data.Adapters;
using System;
using System.Collections.Generic;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;

namespace QuabeVan.Adapters
{
    public class PackageAdapter : IDataAdapter<DAC.Package, DM.Package>
    {
        /// <summary>
        /// Copies every package column except date_recieved; DutyPercent, Customer and TotalCost
        /// stay null.
        /// </summary>
        public DM.Package ConvertToPresentation(DAC.Package dataObj)
        {
            DM.Package package = new DM.Package();

            package.PackageId = dataObj.package_id;
            package.ManifestId = dataObj.manifest_id;
            package.Skybox = dataObj.skybox;
            package.ContainerNo = dataObj.container_no;
            package.ContainerType = dataObj.container_type;
            package.TrackingNo = dataObj.tracking_number;
            package.Description = dataObj.description;
            package.Shipper = dataObj.shipper;
            package.Pieces = dataObj.pieces;
            package.Weight = dataObj.weight;
            package.Value = dataObj.value;
            package.ValueTtd = dataObj.value_ttd;
            package.Duty = dataObj.duty;
            package.Vat = dataObj.vat;
            package.Opt = dataObj.opt;
            package.FuelFee = dataObj.fuel_fee;
            package.BrokerageFee = dataObj.brokerage_fee;
            package.Freight = dataObj.freight;
            package.Insurance = dataObj.insurance;
            package.ShippingValue = dataObj.shipping_fee;

            return package;
        }

        /// <summary>
        /// Writes every editable column but leaves package_id and date_recieved alone, so the
        /// original receive time survives an edit.
        /// </summary>
        public void UpdateToDataObj(DM.Package presentationObject, ref DAC.Package dataObj)
        {
            dataObj.skybox = presentationObject.Skybox;
            dataObj.manifest_id = presentationObject.ManifestId;
            dataObj.tracking_number = presentationObject.TrackingNo;
            dataObj.description = presentationObject.Description;
            dataObj.shipper = presentationObject.Shipper;
            dataObj.pieces = presentationObject.Pieces;
            dataObj.weight = presentationObject.Weight;
            dataObj.value = presentationObject.Value;
            dataObj.value_ttd = presentationObject.ValueTtd;
            dataObj.vat = presentationObject.Vat;
            dataObj.shipping_fee = presentationObject.ShippingValue;
            dataObj.container_type = presentationObject.ContainerType;
            dataObj.duty = presentationObject.Duty;
            dataObj.opt = presentationObject.Opt;
            dataObj.fuel_fee = presentationObject.FuelFee;
            dataObj.brokerage_fee = presentationObject.BrokerageFee;
            dataObj.freight = presentationObject.Freight;
            dataObj.insurance = presentationObject.Insurance;
            dataObj.container_no = presentationObject.ContainerNo;
        }

        /// <summary>
        /// Only packageId is optional; every other key read here must be present, or the indexer
        /// throws KeyNotFoundException. Convert.ToInt32 and Convert.ToDecimal return 0 for a null
        /// value and throw FormatException for text that is not a number. Parsing uses the current
        /// culture.
        /// </summary>
        public DM.Package ConvertFromHashSet(Dictionary<string, string> redisPackage)
        {
            DM.Package Package = new DM.Package();

            // Without this key, PackageId stays 0.
            if (redisPackage.ContainsKey("packageId"))
                Package.PackageId = Convert.ToInt32( redisPackage["packageId"]);

            Package.Skybox = Convert.ToInt32(redisPackage["skybox"]);

            // A bag key wins over a skid key: {"bag":"12","skid":"3"} gives ContainerNo 12 with
            // ContainerType "bag". If neither key exists, reading "skid" throws
            // KeyNotFoundException.
            if (redisPackage.ContainsKey("bag"))
            {
                Package.ContainerNo = Convert.ToInt32(redisPackage["bag"]);
                Package.ContainerType = "bag";
            }
            else
            {
                Package.ContainerNo = Convert.ToInt32(redisPackage["skid"]);
                Package.ContainerType = "skid";
            }
            // The key mid carries the manifest id, and ttvalue carries ValueTtd.
            Package.ManifestId = Convert.ToInt32(redisPackage["mid"]);
            Package.TrackingNo = redisPackage["trackingNo"];
            Package.Description = redisPackage["description"];
            Package.Shipper = redisPackage["shipper"];
            Package.Pieces = Convert.ToInt32(redisPackage["pieces"]);
            Package.Weight = Convert.ToDecimal( redisPackage["weight"]);
            Package.Value = Convert.ToDecimal(redisPackage["value"]);
            Package.ValueTtd = Convert.ToDecimal(redisPackage["ttvalue"]);
            Package.Duty = Convert.ToDecimal( redisPackage["duty"]);
            Package.Vat = Convert.ToDecimal(redisPackage["vat"]);
            Package.Opt = Convert.ToDecimal(redisPackage["opt"]);
            Package.FuelFee = Convert.ToDecimal(redisPackage["fuelFee"]);
            Package.BrokerageFee = Convert.ToDecimal(redisPackage["brokerageFee"]);
            Package.Freight = Convert.ToDecimal( redisPackage["freight"]);
            Package.Insurance = Convert.ToDecimal( redisPackage["insurance"]);
            Package.ShippingValue = Convert.ToDecimal( redisPackage["shippingValue"]);

            return Package;
        }

        /// <summary>
        /// ManifestId and the other columns come from the domain object, and package_id is left at
        /// 0. date_recieved is stamped with the local time of conversion, so converting the same
        /// package twice gives different receive times.
        /// </summary>
        public DAC.Package ConverttoDataObject(DM.Package presentationObject)
        {
            DAC.Package dataObj = new DAC.Package();

            dataObj.manifest_id = presentationObject.ManifestId;
            dataObj.skybox = presentationObject.Skybox;
            dataObj.tracking_number = presentationObject.TrackingNo;
            dataObj.description = presentationObject.Description;
            dataObj.shipper = presentationObject.Shipper;
            dataObj.pieces = presentationObject.Pieces;
            dataObj.weight = presentationObject.Weight;
            dataObj.value = presentationObject.Value;
            dataObj.value_ttd = presentationObject.ValueTtd;
            dataObj.duty = presentationObject.Duty;
            dataObj.shipping_fee = presentationObject.ShippingValue;
            dataObj.container_type = presentationObject.ContainerType;
            dataObj.vat = presentationObject.Vat;
            dataObj.opt = presentationObject.Opt;
            dataObj.fuel_fee = presentationObject.FuelFee;
            dataObj.brokerage_fee = presentationObject.BrokerageFee;
            dataObj.freight = presentationObject.Freight;
            dataObj.insurance = presentationObject.Insurance;
            dataObj.container_no = presentationObject.ContainerNo;

            // date_recieved is a non-nullable column, so it must get a value here; this is the
            // only place the adapters assign it.
            dataObj.date_recieved = DateTime.Now;

            return dataObj;
        }
    }
}
