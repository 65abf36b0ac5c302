/*
 * Tests the manifest calls that write or read files: the Excel export, mailing the workbook,
 * reading an edited workbook back into Redis, and filling a PDF air waybill. Each test instance
 * gets a fresh database and its own GUID-named temporary directory. Manifests are opened with
 * ManifestFunctionsTests.Create. Type 1 yields workbooks named M-id and type 2 yields S-id.
 * Packages reach the calls as a JSON array of flat string objects built by Package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using OfficeOpenXml;
using QuabeVan.Services;
using Xunit;

namespace QuabeVan.Tests
{
    public class ManifestDocumentTests
    {
        /// <summary>
        /// A new GUID per instance keeps the files of different tests in separate directories.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "quabevan-docs", Guid.NewGuid().ToString("N"));

        public ManifestDocumentTests()
        {
            Node.FreshDatabase();
            Directory.CreateDirectory(_dir);
        }

        /// <summary>
        /// Every field is a string, as the call receives JSON text. mtype picks the sheet the row
        /// lands on, and the fixed numbers give the values asserted below.
        /// </summary>
        private static object Package(string mtype, string trackingNo, string skid = "4")
        {
            return new
            {
                mtype, trackingNo, skid, bag = "9", skybox = "1001", customer = "Ann Lee", shipper = "acme", pieces = "2",
                weight = "12", description = "shoes", value = "100", freight = "10", ttvalue = "200", insurance = "5",
                duty = "7", vat = "3", opt = "1", dutyPercent = "0.2", hasOpt = "true"
            };
        }

        private static string Packages(params object[] packages)
        {
            return JsonConvert.SerializeObject(packages);
        }

        private string Export(int mid, string packages)
        {
            return (string)Node.Call("manifest", "exportManifest", new { mid, dir_loc = _dir, packages })["file"];
        }

        [Fact]
        public void ExportManifestWritesTheCargoMailAndUnprocessedSheets()
        {
            int mid = ManifestFunctionsTests.Create(1);
            // Two of the four packages are cargo, so the cargo sheet has a header row plus rows 2
            // and 3.
            string file = Export(mid, Packages(Package("cargo", "C1"), Package("mail", "M1"), Package("unproc", "U1"), Package("cargo", "C2")));

            // The answered path joins the directory and the name with a backslash on any platform,
            // so it is compared as text while the file itself is opened through Path.Combine.
            Assert.Equal(_dir + "\\M-" + mid + ".xlsx", file);
            using (var workbook = new ExcelPackage(new FileInfo(Path.Combine(_dir, "M-" + mid + ".xlsx"))))
            {
                var sheets = workbook.Workbook.Worksheets;
                Assert.Equal(new[] { "cargo", "mail", "Un-processed" }, sheets.Select(s => s.Name));
                // EPPlus numbers worksheets from 1 here, so index 1 is the cargo sheet and 3 is
                // Un-processed.
                var cargo = sheets[1];
                Assert.Equal(3, cargo.Dimension.End.Row);
                // Shipper and description come out upper-cased, and the customer column reads "T-"
                // plus the skybox and name. Column 10 holds the formula H*O, that is column 8
                // times column 15, rather than a value.
                Assert.Equal(new object[] { "ACME", "T-1001 Ann Lee", "SHOES", 215d, "H2*O2", "C1" },
                    new[] { cargo.Cells[2, 2].Value, cargo.Cells[2, 3].Value, cargo.Cells[2, 6].Value, cargo.Cells[2, 8].Value, cargo.Cells[2, 10].Formula, cargo.Cells[2, 17].Value });
                // The tracking number stays hidden in column 17 on the cargo and mail sheets. The
                // Un-processed sheet keeps it in column 14.
                Assert.True(cargo.Column(17).Hidden);
                Assert.Equal("C2", cargo.Cells[3, 17].Value);
                Assert.Equal("M1", sheets[2].Cells[2, 17].Value);
                Assert.Equal("U1", sheets[3].Cells[2, 14].Value);
            }

            // A type 2 manifest with only cargo rows gets an S- file holding the cargo sheet
            // alone, with no empty mail or Un-processed sheet.
            int small = ManifestFunctionsTests.Create(2);
            Export(small, Packages(Package("cargo", "C3")));
            using (var workbook = new ExcelPackage(new FileInfo(Path.Combine(_dir, "S-" + small + ".xlsx"))))
                Assert.Equal(new[] { "cargo" }, workbook.Workbook.Worksheets.Select(s => s.Name));
        }

        [Fact]
        public void EmailManifestMailsTheWorkbook()
        {
            int mid = ManifestFunctionsTests.Create(1);
            string to = Guid.NewGuid().ToString("N") + "@example.test";
            var answer = Node.Call("manifest", "emailManifest", new { mid, email = to, name = "Broker", dir_loc = _dir, packages = Packages(Package("cargo", "C1")) });

            Assert.False(answer.ContainsKey("error"));
            var message = MailAndCacheTests.Received(to);
            Assert.Equal("Manifest " + mid, message.Subject);
            var attachment = (MimeKit.MimePart)message.Attachments.Single();
            Assert.Equal("M-" + mid + ".xlsx", attachment.FileName);
            // The attachment is decoded from its transfer encoding into memory and rewound before
            // EPPlus reads it.
            var bytes = new MemoryStream();
            attachment.Content.DecodeTo(bytes);
            bytes.Position = 0;
            using (var workbook = new ExcelPackage(bytes))
            {
                var cargo = workbook.Workbook.Worksheets[1];
                Assert.Equal("cargo", cargo.Name);
                Assert.Equal("C1", cargo.Cells[2, 17].Value);
            }
        }

        [Fact]
        public void VerifyManifestSendsEveryEditedRowToTheCache()
        {
            int mid = ManifestFunctionsTests.Create(1);
            string run = Guid.NewGuid().ToString("N");
            var redis = RedisService.Connection.GetDatabase();
            // Every key is "packages:" plus the tracking number with the run GUID appended, so
            // entries from earlier runs do not collide. Only C1 has a hash before the export.
            redis.HashSet("packages:C1" + run, new[] { new StackExchange.Redis.HashEntry("freight", "10"), new StackExchange.Redis.HashEntry("insurance", "5") });
            Export(mid, Packages(Package("cargo", "C1" + run), Package("cargo", "C2" + run), Package("mail", "M1" + run), Package("unproc", "U1" + run)));
            string path = Path.Combine(_dir, "M-" + mid + ".xlsx");
            using (var workbook = new ExcelPackage(new FileInfo(path)))
            {
                // On the cargo and mail sheets only the last row, C2 or M1, is edited, in columns
                // 7, 8, 11 and 15. C1 keeps its exported values.
                foreach (var sheet in new[] { workbook.Workbook.Worksheets[1], workbook.Workbook.Worksheets[2] })
                {
                    int last = sheet.Dimension.End.Row;
                    sheet.Cells[last, 7].Value = 150m;
                    sheet.Cells[last, 8].Value = 200m;
                    sheet.Cells[last, 11].Value = 25m;
                    sheet.Cells[last, 15].Value = 0.2m;
                }
                // The Un-processed sheet holds the same fields in other columns (4, 5, 7, 8 and
                // 12), and here duty is typed in directly.
                var unproc = workbook.Workbook.Worksheets[3];
                unproc.Cells[2, 4].Value = 250m;
                unproc.Cells[2, 5].Value = 300m;
                unproc.Cells[2, 7].Value = 30m;
                unproc.Cells[2, 8].Value = 12m;
                unproc.Cells[2, 12].Value = 0.1m;
                // Calculate refreshes the formula results before saving, so the duty cells hold
                // values that match the edited numbers.
                workbook.Workbook.Calculate();
                workbook.Save();
            }

            Assert.False(Node.Call("manifest", "verifyManifest", new { mid, file = path }).ContainsKey("error"));

            Func<string, string> cached = key => string.Join(" ", new[] { "value", "duty", "vat", "ttvalue", "dutyPercent" }
                .Select(f => (string)redis.HashGet("packages:" + key + run, f)));
            // The fields compare in the order value, duty, vat, ttvalue and dutyPercent. C2's duty
            // of 40 is its column 8 value of 200 times its column 15 value of 0.2, through the H*O
            // formula.
            Assert.Equal("150 40 25 200 0.2", cached("C2"));
            Assert.Equal("150 40 25 200 0.2", cached("M1"));
            Assert.Equal("250 30 12 300 0.1", cached("U1"));
            // The unedited C1 row is written to the cache as well. Its duty of 43 is the exported
            // 215 in column 8 times 0.2.
            Assert.Equal("100 43 3 200 0.2", cached("C1"));
        }

        [Fact]
        public void VerifyManifestOfAWorkbookWithOnlyTheCargoSheetUpdatesTheCargo()
        {
            int mid = ManifestFunctionsTests.Create(2);
            string trackingNo = "C1" + Guid.NewGuid().ToString("N");
            Export(mid, Packages(Package("cargo", trackingNo)));
            // Verifying an S- workbook that lacks the mail and Un-processed sheets must still
            // succeed and update the cargo entry.
            var answer = Node.Call("manifest", "verifyManifest", new { mid, file = Path.Combine(_dir, "S-" + mid + ".xlsx") });
            Assert.False(answer.ContainsKey("error"));
            Assert.Equal("100", (string)RedisService.Connection.GetDatabase().HashGet("packages:" + trackingNo, "value"));
        }

        [Fact]
        public void CreateAwbFillsAndFlattensTheTemplate()
        {
            int mid = ManifestFunctionsTests.Create(1);
            // The manifest is shipped first so that it carries the AWB number the waybill has to
            // show.
            Node.Call("manifest", "shipManifest", new { username = "ann", mid, awb = "AWB-777" });
            string template = Path.Combine(_dir, "awb.pdf");
            using (var stream = new FileStream(template, FileMode.Create))
            {
                var document = new Document(PageSize.Letter);
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("Air Waybill"));
                int y = 700;
                // The field names must match the ones createAwb fills. The Rectangle arguments
                // evaluate left to right, so the first field spans 660 to 680, and each later one
                // sits 40 points lower.
                foreach (var name in new[] { "MID", "peices", "Text3", "weightLb", "total", "date", "loc", "flightDate", "Text5" })
                    writer.AddAnnotation(new TextField(writer, new Rectangle(50, y -= 40, 500, y + 20), name).GetTextField());
                document.Close();
            }

            var answer = Node.Call("manifest", "createAwb", new { mid, totalWeight = "120 LBS", totalValue = "$ 900", pieces = "6", template });

            Assert.Equal(mid + "_Awb.pdf", answer["filename"]);
            var reader = new PdfReader(Path.Combine(_dir, mid + "_Awb.pdf"));
            // No form fields remain, which shows the form was flattened and its values now live
            // only in the page content.
            Assert.Empty(reader.AcroFields.Fields);
            var text = new StringBuilder();
            // GetStreamBytes returns each stream decoded, and text in page content appears in
            // parentheses, so each expected value is searched for as "(value)".
            for (int i = 1; i < reader.XrefSize; i++)
                if (reader.GetPdfObject(i) is PrStream stream)
                    text.Append(Encoding.ASCII.GetString(PdfReader.GetStreamBytes(stream)));
            // 120 and 900 appear without the "LBS" and "$" of the inputs. Miami and today's date
            // are supplied by createAwb, not by this call.
            foreach (var value in new[] { "(" + mid + ")", "(6)", "(AWB-777)", "(120)", "(900)", "(Miami)", "(" + DateTime.Now.ToShortDateString() + ")" })
                Assert.Contains(value, text.ToString());
        }
    }
}
