/*
 * Writes a manifest's packages into an Excel workbook with EPPlus, and reads an edited workbook
 * back to update the package hashes kept in Redis. Both export methods look up the manifest, build
 * a file name from a prefix chosen by manifest type and the manifest id, and lay out a cargo
 * sheet; type 1 manifests also get a mail sheet and an unprocessed sheet. ExportManifest saves the
 * workbook to disk and returns its path, while ExportManifestToStream returns the bytes in a
 * MemoryStream. VerifyManifest picks the sheets by position, and ProcessSheet reads each row by
 * fixed column numbers and passes it to UpdatePackage, which writes fields into the "packages:"
 * plus tracking number hash. The import's column positions and sheet order mirror the export's
 * layout, so a change to one needs the same change in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;
using System.Drawing;
using QuabeVan.Domain;
using OfficeOpenXml.Style;
using System.IO;

using QuabeVan;
using QuabeVan.Services;
using StackExchange.Redis;
namespace QuabeVan.Services
{
    public class XlsServices{
        /// <summary>
        /// Created once per XlsServices instance and shared by both export methods, which use it
        /// only to look up the manifest by id.
        /// </summary>
        ManifestService manifestService = new ManifestService();
        /// <summary>
        /// Returns string.Empty when no manifest has this id, otherwise the full path of the saved
        /// workbook. Packages are split by their mtype string: "mail" goes to the mail sheet,
        /// "unproc" to the unprocessed sheet, and every other value, null included, to the cargo
        /// sheet.
        /// </summary>
        public string ExportManifest(int mid, List<PackageDTO> packages, String path)

        {
            Manifest manifest = manifestService.GetManifestById(mid);
            if (manifest == null) {
                return string.Empty;
            }
            // "M" is the default, so a type id other than 1, 2 or 3 also gets "M"; for example
            // type 2 with id 57 gives "S", and the file and header label become "S-57".
            string prefix = "M";
            if (manifest.ManifestTypeId == 1)
            {
                prefix = "M";
            }
            else if (manifest.ManifestTypeId == 2)
            {
                prefix = "S";
            }
            else if(manifest.ManifestTypeId == 3)
            {
                prefix = "H";

            }
            Console.WriteLine("path " + path);
            // The folder and file name are joined with a backslash: path "C:\out", prefix "S" and
            // id 57 give "C:\out\S-57.xlsx".
            String mpath = string.Format("{0}\\{1}-{2}.xlsx",path,prefix, manifest.ManifestId);
            Console.WriteLine(mpath);
            FileInfo newFile = new FileInfo(mpath);
            // EPPlus loads an existing file as the starting workbook, so deleting it first makes
            // the package begin empty and keeps Worksheets.Add from meeting sheet names that are
            // already there.
            if (newFile.Exists)
            {
                newFile.Delete();  
            }
            using (ExcelPackage package = new ExcelPackage(newFile))
            {
                string sheetName = "Cargo";
                // The first sheet takes its name from the first cargo package's mtype; with mtypes
                // "mail", "air", "sea" in that order it is named "air", and with no cargo package
                // it stays "Cargo".
                if (packages.Count > 0) {
                    var firstPackage = packages.FirstOrDefault(p => p.mtype != "mail" && p.mtype != "unproc");
                    if (firstPackage != null) { 
                        sheetName = firstPackage.mtype;
                    }
                }
                // Added first, so it sits at position 1, where VerifyManifest reads the cargo
                // sheet from.
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(sheetName);
                sheet.Cells[1, 1].Value = "Skid";
                sheet.Cells[1, 2].Value = "Shipper";
                sheet.Cells[1, 3].Value = "Consignee";
                sheet.Cells[1, 4].Value = "Pcs";
                sheet.Cells[1, 5].Value = "Wgt";
                sheet.Cells[1, 6].Value = "Commodity";
                sheet.Cells[1, 7].Value = "Value (US)";
                sheet.Cells[1, 8].Value = "CIF(TT)";
                sheet.Cells[1, 9].Value = "Class";
                sheet.Cells[1, 10].Value = "Duty";
                sheet.Cells[1, 11].Value = "VAT";
                sheet.Cells[1, 12].Value = "OPT";
                // Column 13 carries the manifest label in its header instead of a field name; its
                // data cells get "" and lose their borders.
                sheet.Cells[1, 13].Value = string.Format("{0}-{1}", prefix, manifest.ManifestId);
                sheet.Cells[1, 14].Value = "Class";
                sheet.Cells[1, 15].Value = "DUTY";
                sheet.Cells[1, 16].Value = "VAT";
                // The tracking number is the key the import uses to find the Redis hash; the
                // column is hidden, and rows where it is blank are skipped on import.
                sheet.Cells[1, 17].Value = "TrackingNo";
                sheet.Column(17).Hidden = true;
                int row = 2;
                Console.WriteLine("headers created......");
                // These Where queries are lazy and run only when the loops enumerate them; the
                // match on mtype is exact and case-sensitive. Mail and unprocessed packages are
                // written only for type 1, so for other types they do not appear in the workbook.
                IEnumerable<PackageDTO> mailPackages = packages.Where(p => p.mtype == "mail");
                IEnumerable<PackageDTO> cargoPackages = packages.Where(p => p.mtype != "mail" && p.mtype != "unproc");
                IEnumerable<PackageDTO> unProcessedPackages = packages.Where(p => p.mtype == "unproc");
                // Only the first 13 header cells are made bold and red; headers 14 to 17 keep the
                // default style.
                using (ExcelRange rng = sheet.Cells[1, 1, 1, 13])
                {
                    rng.Style.Font.Bold = true;
                    rng.Style.Font.Color.SetColor(Color.Red);

                }



                // This must run after the red range styling above, since the later colour on the
                // same cell is the one kept.
                sheet.Cells[1, 13].Style.Font.Color.SetColor(Color.LightSeaGreen);

                // Each cargo package fills one row, starting at row 2 under the headers.
                foreach (var pkg in cargoPackages)
                {

                    // Currency format for value, CIF(TT), duty, VAT and OPT (G, H, J, K, L); the
                    // percent format below applies to O and P.
                    sheet.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 10].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 11].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 12].Style.Numberformat.Format = "$###,###,##0.00";

                    // "#0.00%" shows a fraction as a percentage, so a stored 0.125 displays as
                    // 12.50%.
                    sheet.Cells[row, 15].Style.Numberformat.Format = "#0.00%";
                    sheet.Cells[row, 16].Style.Numberformat.Format = "#0.00%";

                    // Duty is a formula, CIF(TT) times the duty percent: with H2 = 960 and O2 =
                    // 0.2, J2 shows 192. EPPlus stores only the formula, so the value the import
                    // later reads from J comes from whatever spreadsheet program calculated and
                    // saved it.
                    sheet.Cells[string.Format("J{0}", row)].Formula = string.Format("H{0}*O{1}", row, row);

                    // Convert.ToInt32 gives 0 for a null object and throws FormatException on text
                    // that is not an integer; a fractional numeric weight is rounded to the
                    // nearest integer, with halves going to the even one (2.5 gives 2).
                    sheet.Cells[row, 1].Value = Convert.ToInt32(pkg.skid);
                    // ToUpper is called directly, so a null shipper or description stops the
                    // export with a NullReferenceException.
                    sheet.Cells[row, 2].Value = pkg.shipper.ToUpper();
                    // Consignee is built as "T-" plus skybox plus customer; skybox 1234 and
                    // customer X give "T-1234 X".
                    sheet.Cells[row, 3].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                    sheet.Cells[row, 4].Value = Convert.ToInt32(pkg.pieces);
                    sheet.Cells[row, 5].Value = Convert.ToInt32(pkg.weight);
                    sheet.Cells[row, 6].Value = pkg.description.ToUpper();
                    sheet.Cells[row, 7].Value = Convert.ToDecimal(pkg.value);
                    // CIF(TT) is the sum of freight, ttvalue and insurance: 50 + 900 + 10 = 960.
                    // UpdatePackage later takes the cached freight and insurance back off to store
                    // 900 again.
                    sheet.Cells[row, 8].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                    // Class is always written as 0.
                    sheet.Cells[row, 9].Value = 0;
                    sheet.Cells[row, 11].Value = Convert.ToDecimal(pkg.vat);
                    sheet.Cells[row, 12].Value = Convert.ToDecimal(pkg.opt);
                    sheet.Cells[row, 13].Value = "";
                    // The duty percent is stored as a fraction, which the J formula multiplies by
                    // CIF(TT).
                    sheet.Cells[row, 15].Value = Convert.ToDecimal(pkg.dutyPercent);
                    // VAT rate is fixed at 0.125 (12.50%) on every row; the import does not read
                    // this column.
                    sheet.Cells[row, 16].Value = Convert.ToDecimal(.125);
                    sheet.Cells[row, 17].Value = pkg.trackingNo;
                    // Dashed borders go on columns 1 to 16; the hidden tracking column gets none.
                    using (ExcelRange rng = sheet.Cells[row, 1, row, 16])
                    {
                        var border = rng.Style.Border;
                        border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                        border.Top.Style = ExcelBorderStyle.DashDotDot;
                        border.Left.Style = ExcelBorderStyle.DashDotDot;
                        border.Right.Style = ExcelBorderStyle.DashDotDot;
                        
                    }

                    // Runs after the wider border range, so the spacer column's borders end up set
                    // to None.
                    using (ExcelRange rng = sheet.Cells[row, 13,row, 13])
                    {
                        var border = rng.Style.Border;
                        border.Bottom.Style = ExcelBorderStyle.None;
                        border.Top.Style = ExcelBorderStyle.None;
                        border.Left.Style = ExcelBorderStyle.None;
                        border.Right.Style = ExcelBorderStyle.None;

                    }
                    // Value through OPT (7 to 12) are filled Bisque and the class, duty and VAT
                    // block (14 to 16) light blue.
                    using (ExcelRange rng = sheet.Cells[row, 7, row, 12])
                    {
                        rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                    }

                    using (ExcelRange rng = sheet.Cells[row, 14, row, 16])
                    {
                        rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                    } 
                    // Only the exact string "false" marks the row; "False", null or any other
                    // value leaves the consignee cell unfilled.
                    if(pkg.hasOpt == "false")
                    {
                        sheet.Cells[row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        sheet.Cells[row, 3].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                    }
                    row++;

                }
                // row is one past the last data row here, so the range covers the headers, all
                // data and one empty row; with no cargo rows it is A1:P2. Column Q (tracking) is
                // left out.
                using(ExcelRange rng = sheet.Cells[string.Format("A1:P{0}",row)])
                {
                    rng.AutoFitColumns();
                }
                // Only type 1 manifests get the mail and unprocessed sheets; the import finds them
                // by count, at positions 2 and 3.
                if (manifest.ManifestTypeId == 1)
                {
                    // Added second, which is the position VerifyManifest reads the mail sheet
                    // from.
                    ExcelWorksheet sheet1 = package.Workbook.Worksheets.Add("mail");
                    // The row counter is reused, so it must be reset to 2 for the new sheet.
                    row = 2;
                    sheet1.Cells[1, 1].Value = "Bag";
                    sheet1.Cells[1, 2].Value = "Shipper";
                    sheet1.Cells[1, 3].Value = "Consignee";
                    sheet1.Cells[1, 4].Value = "Pcs";
                    sheet1.Cells[1, 5].Value = "Wgt";
                    sheet1.Cells[1, 6].Value = "Commodity";
                    sheet1.Cells[1, 7].Value = "Value (US)";
                    sheet1.Cells[1, 8].Value = "CIF(TT)";
                    sheet1.Cells[1, 9].Value = "Class";
                    sheet1.Cells[1, 10].Value = "Duty";
                    sheet1.Cells[1, 11].Value = "VAT";
                    sheet1.Cells[1, 12].Value = "OPT";
                    // This block runs only for type 1, whose prefix is "M", so the label matches
                    // the cargo sheet's.
                    sheet1.Cells[1, 13].Value = string.Format("M-{0}", manifest.ManifestId);
                    sheet1.Cells[1, 14].Value = "Class";
                    sheet1.Cells[1, 15].Value = "DUTY";
                    sheet1.Cells[1, 16].Value = "VAT";
                    sheet1.Cells[1, 17].Value = "Tracking No.";
                    sheet1.Column(17).Hidden = true;


                    // Unlike the cargo sheet, headers 1 to 16 are made bold and red here before
                    // column 13 is recoloured.
                    using (ExcelRange rng = sheet1.Cells[1, 1, 1, 16])
                    {
                        rng.Style.Font.Bold = true;
                        rng.Style.Font.Color.SetColor(Color.Red);

                    }
                    sheet1.Cells[1, 13].Style.Font.Color.SetColor(Color.LightSeaGreen);


                    // Same column layout as the cargo rows, except column 1 holds the bag number
                    // instead of the skid.
                    foreach (var pkg in mailPackages)
                    {

                        sheet1.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 10].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 11].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 12].Style.Numberformat.Format = "$###,###,##0.00";

                        sheet1.Cells[row, 15].Style.Numberformat.Format = "#0.00%";
                        sheet1.Cells[row, 16].Style.Numberformat.Format = "#0.00%";

                        sheet1.Cells[string.Format("J{0}", row)].Formula = string.Format("H{0}*O{1}", row, row);

                        // Bag goes through Convert.ToInt32 with the same rules as the skid on the
                        // cargo sheet.
                        sheet1.Cells[row, 1].Value = Convert.ToInt32(pkg.bag);
                        sheet1.Cells[row, 2].Value = pkg.shipper.ToUpper();
                        sheet1.Cells[row, 3].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                        sheet1.Cells[row, 4].Value = Convert.ToInt32(pkg.pieces);
                        sheet1.Cells[row, 5].Value = Convert.ToInt32(pkg.weight);
                        sheet1.Cells[row, 6].Value = pkg.description.ToUpper();
                        sheet1.Cells[row, 7].Value = Convert.ToDecimal(pkg.value);
                        sheet1.Cells[row, 8].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                        sheet1.Cells[row, 9].Value = 0;
                        sheet1.Cells[row, 11].Value = Convert.ToDecimal(pkg.vat);
                        sheet1.Cells[row, 12].Value = Convert.ToDecimal(pkg.opt);
                        sheet1.Cells[row, 13].Value = "";
                        sheet1.Cells[row, 15].Value = Convert.ToDecimal(pkg.dutyPercent);
                        sheet1.Cells[row, 16].Value = Convert.ToDecimal(.125);
                        sheet1.Cells[row, 17].Value = pkg.trackingNo;
                        using (ExcelRange rng = sheet1.Cells[row, 1, row, 16])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                            border.Top.Style = ExcelBorderStyle.DashDotDot;
                            border.Left.Style = ExcelBorderStyle.DashDotDot;
                            border.Right.Style = ExcelBorderStyle.DashDotDot;

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 13, row, 13])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.None;
                            border.Top.Style = ExcelBorderStyle.None;
                            border.Left.Style = ExcelBorderStyle.None;
                            border.Right.Style = ExcelBorderStyle.None;

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 7, row, 12])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 14, row, 16])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                        }
                        // Writes the hasOpt value of each mail row to the console.
                        Console.WriteLine(pkg.hasOpt + " is the hsas OPT value");
                        if (pkg.hasOpt == "false")
                        {
                            sheet1.Cells[row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            sheet1.Cells[row, 3].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                        }
                        row++;

                    }
                    // Autofit over A1 to P, one row past the last mail row.
                    using (ExcelRange rng = sheet1.Cells[string.Format("A1:P{0}", row)])
                    {
                        rng.AutoFitColumns();
                    }

                    //worksheet for unproccessed

                    ExcelWorksheet sheet2 = package.Workbook.Worksheets.Add("Un-processed");
                    // The unprocessed sheet uses a shorter 14-column layout with no shipper,
                    // pieces or commodity; ProcessSheet reads it with the matching "unproc"
                    // positions.
                    row = 2;
                    sheet2.Cells[1, 1].Value = "skid";
                    sheet2.Cells[1, 2].Value = "Consignee";
                    sheet2.Cells[1, 3].Value = "Wgt";
                    sheet2.Cells[1, 4].Value = "Value (US)";
                    sheet2.Cells[1, 5].Value = "CIF(TT)";
                    sheet2.Cells[1, 6].Value = "Class";
                    sheet2.Cells[1, 7].Value = "Duty";
                    sheet2.Cells[1, 8].Value = "VAT";
                    sheet2.Cells[1, 9].Value = "OPT";
                    // The manifest label moves to column 10 in this layout, and column 14 holds
                    // the hidden tracking number.
                    sheet2.Cells[1, 10].Value = string.Format("M-{0}", manifest.ManifestId);
                    sheet2.Cells[1, 11].Value = "Class";
                    sheet2.Cells[1, 12].Value = "DUTY";
                    sheet2.Cells[1, 13].Value = "VAT";
                    sheet2.Cells[1, 14].Value = "Tracking No.";
                    sheet2.Column(14).Hidden = true;


                    // Headers 1 to 13 are made bold and red; the label in column 10 is then
                    // recoloured below.
                    using (ExcelRange rng = sheet2.Cells[1, 1, 1, 13])
                    {
                        rng.Style.Font.Bold = true;
                        rng.Style.Font.Color.SetColor(Color.Red);

                    }

                    sheet2.Cells[1, 10].Style.Font.Color.SetColor(Color.LightSeaGreen);




                    foreach (var pkg in unProcessedPackages)
                    {

                        // Currency on duty, VAT and OPT (G, H, I), percent on duty percent and VAT
                        // rate (L, M).
                        sheet2.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet2.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet2.Cells[row, 9].Style.Numberformat.Format = "$###,###,##0.00";

                        sheet2.Cells[row, 12].Style.Numberformat.Format = "#0.00%";
                        sheet2.Cells[row, 13].Style.Numberformat.Format = "#0.00%";

                        // Same duty formula as the other sheets, moved to this layout: G = E
                        // (CIF(TT)) times L (duty percent).
                        sheet2.Cells[string.Format("G{0}", row)].Formula = string.Format("E{0}*L{1}", row, row);


                        // Skid and weight go through Convert.ToInt32, with the same null and
                        // rounding rules as on the cargo sheet.
                        sheet2.Cells[row, 1].Value = Convert.ToInt32(pkg.skid);
                        sheet2.Cells[row, 2].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                        sheet2.Cells[row, 3].Value = Convert.ToInt32(pkg.weight);
                        sheet2.Cells[row, 4].Value = Convert.ToDecimal(pkg.value);
                        // CIF(TT) is again freight + ttvalue + insurance, here in column 5, which
                        // the import reads back as ValueTtd.
                        sheet2.Cells[row, 5].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                        sheet2.Cells[row, 6].Value = 0;
                        sheet2.Cells[row, 7].Value = Convert.ToDecimal(pkg.duty);
                        sheet2.Cells[row, 8].Value = Convert.ToDecimal(pkg.vat);
                        sheet2.Cells[row, 9].Value = Convert.ToDecimal(pkg.opt);
                        sheet2.Cells[row, 10].Value = "";
                        // Class is written as a decimal zero in this layout.
                        sheet2.Cells[row, 11].Value = Convert.ToDecimal(0);
                        sheet2.Cells[row, 12].Value = Convert.ToDecimal(pkg.dutyPercent);
                        sheet2.Cells[row, 13].Value = Convert.ToDecimal(.125);
                        sheet2.Cells[row, 14].Value = pkg.trackingNo;
                        using (ExcelRange rng = sheet2.Cells[row, 1, row, 13])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                            border.Top.Style = ExcelBorderStyle.DashDotDot;
                            border.Left.Style = ExcelBorderStyle.DashDotDot;
                            border.Right.Style = ExcelBorderStyle.DashDotDot;

                        }

                        // Column 10 is the spacer here, so its borders are cleared after the wider
                        // range is set.
                        using (ExcelRange rng = sheet2.Cells[row, 10, row, 10])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.None;
                            border.Top.Style = ExcelBorderStyle.None;
                            border.Left.Style = ExcelBorderStyle.None;
                            border.Right.Style = ExcelBorderStyle.None;

                        }

                        // Value through OPT (4 to 9) are filled Bisque and the class, duty and VAT
                        // block (11 to 13) light blue.
                        using (ExcelRange rng = sheet2.Cells[row, 4, row, 9])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                        }

                        using (ExcelRange rng = sheet2.Cells[row, 11, row, 13])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                        }
                        // The consignee is in column 2 on this sheet, so that is the cell filled
                        // when hasOpt is "false".
                        if (pkg.hasOpt == "false")
                        {
                            sheet2.Cells[row, 2].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            sheet2.Cells[row, 2].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                        }
                        // Moves to the next row; ProcessSheet later reads rows from 2 to the last
                        // used row.
                        row++;

                    }
                    using (ExcelRange rng = sheet2.Cells[string.Format("A1:P{0}", row)])
                    {
                        rng.AutoFitColumns();
                    }
                    sheet2.Column(14).Hidden = true;
                }
                // package.Save below writes the whole workbook to mpath; it has to follow all the
                // sheet code, since nothing reaches the file before it.
                Console.WriteLine("wrote all the rows");


                package.Save();

            }
            // The path returned is the same mpath string built above from path, prefix and
            // manifest id.
            return mpath;
        }


        /// <summary>
        /// Builds the same workbook as ExportManifest but returns it as bytes in a MemoryStream; on
        /// an unknown manifest id it returns null with ofilename set to "". The layout is repeated
        /// here, so it must be kept in step with ExportManifest and with ProcessSheet's column
        /// positions.
        /// </summary>
        public MemoryStream ExportManifestToStream(int mid, List<PackageDTO> packages, String path,out string ofilename)

        {
            Manifest manifest = manifestService.GetManifestById(mid);
            if (manifest == null)
            {
                ofilename = "";
                return null;
            }
            string prefix = "M";
            if (manifest.ManifestTypeId == 1)
            {
                prefix = "M";
            }
            else if (manifest.ManifestTypeId == 2)
            {
                prefix = "S";
            }
            else if (manifest.ManifestTypeId == 3)
            {
                prefix = "H";

            }
            Console.WriteLine("path " + path);
            String mpath = string.Format("{0}\\{1}-{2}.xlsx", path, prefix, manifest.ManifestId);
            // Path.GetFileName keeps only the part after the last directory separator, for example
            // "S-57.xlsx"; where the backslash is not a separator, the whole string comes back.
            ofilename =  Path.GetFileName(mpath);
            Console.WriteLine(mpath);
            FileInfo newFile = new FileInfo(mpath);
            // A file left at this path is deleted here too, so the package begins as an empty
            // workbook.
            if (newFile.Exists)
            {
                newFile.Delete();
            }
            using (ExcelPackage package = new ExcelPackage(newFile))
            {
                string sheetName = "Cargo";
                if (packages.Count > 0)
                {
                    // Sheet naming follows the same rule as in ExportManifest: the first cargo
                    // package's mtype, or "Cargo".
                    var firstPackage = packages.FirstOrDefault(p => p.mtype != "mail" && p.mtype != "unproc");
                    if (firstPackage != null)
                    {
                        sheetName = firstPackage.mtype;
                    }
                }
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(sheetName);
                sheet.Cells[1, 1].Value = "Skid";
                sheet.Cells[1, 2].Value = "Shipper";
                sheet.Cells[1, 3].Value = "Consignee";
                sheet.Cells[1, 4].Value = "Pcs";
                sheet.Cells[1, 5].Value = "Wgt";
                sheet.Cells[1, 6].Value = "Commodity";
                sheet.Cells[1, 7].Value = "Value (US)";
                sheet.Cells[1, 8].Value = "CIF(TT)";
                sheet.Cells[1, 9].Value = "Class";
                sheet.Cells[1, 10].Value = "Duty";
                sheet.Cells[1, 11].Value = "VAT";
                sheet.Cells[1, 12].Value = "OPT";
                sheet.Cells[1, 13].Value = string.Format("{0}-{1}", prefix, manifest.ManifestId);
                sheet.Cells[1, 14].Value = "Class";
                sheet.Cells[1, 15].Value = "DUTY";
                sheet.Cells[1, 16].Value = "VAT";
                sheet.Cells[1, 17].Value = "TrackingNo";
                // Column 17 holds the tracking number that ProcessSheet uses as its key, and it is
                // hidden in the same way.
                sheet.Column(17).Hidden = true;
                int row = 2;
                Console.WriteLine("headers created......");
                IEnumerable<PackageDTO> mailPackages = packages.Where(p => p.mtype == "mail");
                IEnumerable<PackageDTO> cargoPackages = packages.Where(p => p.mtype != "mail" && p.mtype != "unproc");
                IEnumerable<PackageDTO> unProcessedPackages = packages.Where(p => p.mtype == "unproc");
                // Header styling is the same as in ExportManifest; column 13 is then recoloured
                // after the red range.
                using (ExcelRange rng = sheet.Cells[1, 1, 1, 13])
                {
                    rng.Style.Font.Bold = true;
                    rng.Style.Font.Color.SetColor(Color.Red);

                }



                sheet.Cells[1, 13].Style.Font.Color.SetColor(Color.LightSeaGreen);

                foreach (var pkg in cargoPackages)
                {

                    sheet.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 10].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 11].Style.Numberformat.Format = "$###,###,##0.00";
                    sheet.Cells[row, 12].Style.Numberformat.Format = "$###,###,##0.00";

                    sheet.Cells[row, 15].Style.Numberformat.Format = "#0.00%";
                    sheet.Cells[row, 16].Style.Numberformat.Format = "#0.00%";

                    // Duty is again a formula H times O, so its value comes only from a later
                    // calculation by a spreadsheet program.
                    sheet.Cells[string.Format("J{0}", row)].Formula = string.Format("H{0}*O{1}", row, row);

                    sheet.Cells[row, 1].Value = Convert.ToInt32(pkg.skid);
                    sheet.Cells[row, 2].Value = pkg.shipper.ToUpper();
                    sheet.Cells[row, 3].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                    sheet.Cells[row, 4].Value = Convert.ToInt32(pkg.pieces);
                    sheet.Cells[row, 5].Value = Convert.ToInt32(pkg.weight);
                    sheet.Cells[row, 6].Value = pkg.description.ToUpper();
                    sheet.Cells[row, 7].Value = Convert.ToDecimal(pkg.value);
                    // CIF(TT) = freight + ttvalue + insurance, the sum UpdatePackage later splits
                    // back into ttvalue.
                    sheet.Cells[row, 8].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                    sheet.Cells[row, 9].Value = 0;
                    sheet.Cells[row, 11].Value = Convert.ToDecimal(pkg.vat);
                    sheet.Cells[row, 12].Value = Convert.ToDecimal(pkg.opt);
                    sheet.Cells[row, 13].Value = "";
                    sheet.Cells[row, 15].Value = Convert.ToDecimal(pkg.dutyPercent);
                    // The VAT rate is fixed at 0.125 here as well.
                    sheet.Cells[row, 16].Value = Convert.ToDecimal(.125);
                    sheet.Cells[row, 17].Value = pkg.trackingNo;
                    using (ExcelRange rng = sheet.Cells[row, 1, row, 16])
                    {
                        var border = rng.Style.Border;
                        border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                        border.Top.Style = ExcelBorderStyle.DashDotDot;
                        border.Left.Style = ExcelBorderStyle.DashDotDot;
                        border.Right.Style = ExcelBorderStyle.DashDotDot;

                    }

                    // Applied after the wider border range so that column 13 ends up without
                    // borders.
                    using (ExcelRange rng = sheet.Cells[row, 13, row, 13])
                    {
                        var border = rng.Style.Border;
                        border.Bottom.Style = ExcelBorderStyle.None;
                        border.Top.Style = ExcelBorderStyle.None;
                        border.Left.Style = ExcelBorderStyle.None;
                        border.Right.Style = ExcelBorderStyle.None;

                    }
                    using (ExcelRange rng = sheet.Cells[row, 7, row, 12])
                    {
                        rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                    }

                    using (ExcelRange rng = sheet.Cells[row, 14, row, 16])
                    {
                        rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                    }
                    // Only the exact string "false" fills the consignee cell red.
                    if (pkg.hasOpt == "false")
                    {
                        sheet.Cells[row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        sheet.Cells[row, 3].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                    }
                    row++;

                }
                // Autofit covers A1 to P up to the row after the last cargo row.
                using (ExcelRange rng = sheet.Cells[string.Format("A1:P{0}", row)])
                {
                    rng.AutoFitColumns();
                }
                // As in ExportManifest, only type 1 adds the mail and unprocessed sheets, at
                // positions 2 and 3.
                if (manifest.ManifestTypeId == 1)
                {
                    ExcelWorksheet sheet1 = package.Workbook.Worksheets.Add("mail");
                    row = 2;
                    sheet1.Cells[1, 1].Value = "Bag";
                    sheet1.Cells[1, 2].Value = "Shipper";
                    sheet1.Cells[1, 3].Value = "Consignee";
                    sheet1.Cells[1, 4].Value = "Pcs";
                    sheet1.Cells[1, 5].Value = "Wgt";
                    sheet1.Cells[1, 6].Value = "Commodity";
                    sheet1.Cells[1, 7].Value = "Value (US)";
                    sheet1.Cells[1, 8].Value = "CIF(TT)";
                    sheet1.Cells[1, 9].Value = "Class";
                    sheet1.Cells[1, 10].Value = "Duty";
                    sheet1.Cells[1, 11].Value = "VAT";
                    sheet1.Cells[1, 12].Value = "OPT";
                    sheet1.Cells[1, 13].Value = string.Format("M-{0}", manifest.ManifestId);
                    sheet1.Cells[1, 14].Value = "Class";
                    sheet1.Cells[1, 15].Value = "DUTY";
                    sheet1.Cells[1, 16].Value = "VAT";
                    sheet1.Cells[1, 17].Value = "Tracking No.";
                    sheet1.Column(17).Hidden = true;


                    using (ExcelRange rng = sheet1.Cells[1, 1, 1, 16])
                    {
                        rng.Style.Font.Bold = true;
                        rng.Style.Font.Color.SetColor(Color.Red);

                    }
                    sheet1.Cells[1, 13].Style.Font.Color.SetColor(Color.LightSeaGreen);


                    foreach (var pkg in mailPackages)
                    {

                        sheet1.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 10].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 11].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet1.Cells[row, 12].Style.Numberformat.Format = "$###,###,##0.00";

                        sheet1.Cells[row, 15].Style.Numberformat.Format = "#0.00%";
                        sheet1.Cells[row, 16].Style.Numberformat.Format = "#0.00%";

                        sheet1.Cells[string.Format("J{0}", row)].Formula = string.Format("H{0}*O{1}", row, row);

                        // Column 1 holds the bag on the mail sheet, in the same place as the skid
                        // on the cargo sheet.
                        sheet1.Cells[row, 1].Value = Convert.ToInt32(pkg.bag);
                        sheet1.Cells[row, 2].Value = pkg.shipper.ToUpper();
                        sheet1.Cells[row, 3].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                        sheet1.Cells[row, 4].Value = Convert.ToInt32(pkg.pieces);
                        sheet1.Cells[row, 5].Value = Convert.ToInt32(pkg.weight);
                        sheet1.Cells[row, 6].Value = pkg.description.ToUpper();
                        sheet1.Cells[row, 7].Value = Convert.ToDecimal(pkg.value);
                        sheet1.Cells[row, 8].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                        sheet1.Cells[row, 9].Value = 0;
                        sheet1.Cells[row, 11].Value = Convert.ToDecimal(pkg.vat);
                        sheet1.Cells[row, 12].Value = Convert.ToDecimal(pkg.opt);
                        sheet1.Cells[row, 13].Value = "";
                        sheet1.Cells[row, 15].Value = Convert.ToDecimal(pkg.dutyPercent);
                        sheet1.Cells[row, 16].Value = Convert.ToDecimal(.125);
                        sheet1.Cells[row, 17].Value = pkg.trackingNo;
                        using (ExcelRange rng = sheet1.Cells[row, 1, row, 16])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                            border.Top.Style = ExcelBorderStyle.DashDotDot;
                            border.Left.Style = ExcelBorderStyle.DashDotDot;
                            border.Right.Style = ExcelBorderStyle.DashDotDot;

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 13, row, 13])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.None;
                            border.Top.Style = ExcelBorderStyle.None;
                            border.Left.Style = ExcelBorderStyle.None;
                            border.Right.Style = ExcelBorderStyle.None;

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 7, row, 12])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                        }

                        using (ExcelRange rng = sheet1.Cells[row, 14, row, 16])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                        }
                        // Writes the hasOpt value of each mail row to the console.
                        Console.WriteLine(pkg.hasOpt + " is the hsas OPT value");
                        if (pkg.hasOpt == "false")
                        {
                            sheet1.Cells[row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            sheet1.Cells[row, 3].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                        }
                        row++;

                    }
                    using (ExcelRange rng = sheet1.Cells[string.Format("A1:P{0}", row)])
                    {
                        rng.AutoFitColumns();
                    }

                    //worksheet for unproccessed

                    ExcelWorksheet sheet2 = package.Workbook.Worksheets.Add("Un-processed");
                    // The unprocessed sheet repeats the 14-column layout from ExportManifest, and
                    // ProcessSheet reads it with its "unproc" positions.
                    row = 2;
                    sheet2.Cells[1, 1].Value = "skid";
                    sheet2.Cells[1, 2].Value = "Consignee";
                    sheet2.Cells[1, 3].Value = "Wgt";
                    sheet2.Cells[1, 4].Value = "Value (US)";
                    sheet2.Cells[1, 5].Value = "CIF(TT)";
                    sheet2.Cells[1, 6].Value = "Class";
                    sheet2.Cells[1, 7].Value = "Duty";
                    sheet2.Cells[1, 8].Value = "VAT";
                    sheet2.Cells[1, 9].Value = "OPT";
                    sheet2.Cells[1, 10].Value = string.Format("M-{0}", manifest.ManifestId);
                    sheet2.Cells[1, 11].Value = "Class";
                    sheet2.Cells[1, 12].Value = "DUTY";
                    sheet2.Cells[1, 13].Value = "VAT";
                    sheet2.Cells[1, 14].Value = "Tracking No.";
                    sheet2.Column(14).Hidden = true;


                    using (ExcelRange rng = sheet2.Cells[1, 1, 1, 13])
                    {
                        rng.Style.Font.Bold = true;
                        rng.Style.Font.Color.SetColor(Color.Red);

                    }

                    sheet2.Cells[1, 10].Style.Font.Color.SetColor(Color.LightSeaGreen);




                    foreach (var pkg in unProcessedPackages)
                    {

                        sheet2.Cells[row, 7].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet2.Cells[row, 8].Style.Numberformat.Format = "$###,###,##0.00";
                        sheet2.Cells[row, 9].Style.Numberformat.Format = "$###,###,##0.00";

                        sheet2.Cells[row, 12].Style.Numberformat.Format = "#0.00%";
                        sheet2.Cells[row, 13].Style.Numberformat.Format = "#0.00%";

                        // G = E times L, the duty formula for this layout.
                        sheet2.Cells[string.Format("G{0}", row)].Formula = string.Format("E{0}*L{1}", row, row);


                        sheet2.Cells[row, 1].Value = Convert.ToInt32(pkg.skid);
                        sheet2.Cells[row, 2].Value = string.Format("T-{0} {1}", pkg.skybox, pkg.customer);
                        sheet2.Cells[row, 3].Value = Convert.ToInt32(pkg.weight);
                        sheet2.Cells[row, 4].Value = Convert.ToDecimal(pkg.value);
                        sheet2.Cells[row, 5].Value = Convert.ToDecimal(pkg.freight) + Convert.ToDecimal(pkg.ttvalue) + Convert.ToDecimal(pkg.insurance);
                        sheet2.Cells[row, 6].Value = 0;
                        // Duty is written from the package after the formula is set on the same
                        // cell G.
                        sheet2.Cells[row, 7].Value = Convert.ToDecimal(pkg.duty);
                        sheet2.Cells[row, 8].Value = Convert.ToDecimal(pkg.vat);
                        sheet2.Cells[row, 9].Value = Convert.ToDecimal(pkg.opt);
                        sheet2.Cells[row, 10].Value = "";
                        sheet2.Cells[row, 11].Value = Convert.ToDecimal(0);
                        sheet2.Cells[row, 12].Value = Convert.ToDecimal(pkg.dutyPercent);
                        sheet2.Cells[row, 13].Value = Convert.ToDecimal(.125);
                        sheet2.Cells[row, 14].Value = pkg.trackingNo;
                        using (ExcelRange rng = sheet2.Cells[row, 1, row, 13])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.DashDotDot;
                            border.Top.Style = ExcelBorderStyle.DashDotDot;
                            border.Left.Style = ExcelBorderStyle.DashDotDot;
                            border.Right.Style = ExcelBorderStyle.DashDotDot;

                        }

                        using (ExcelRange rng = sheet2.Cells[row, 10, row, 10])
                        {
                            var border = rng.Style.Border;
                            border.Bottom.Style = ExcelBorderStyle.None;
                            border.Top.Style = ExcelBorderStyle.None;
                            border.Left.Style = ExcelBorderStyle.None;
                            border.Right.Style = ExcelBorderStyle.None;

                        }

                        using (ExcelRange rng = sheet2.Cells[row, 4, row, 9])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.Bisque);

                        }

                        using (ExcelRange rng = sheet2.Cells[row, 11, row, 13])
                        {
                            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            rng.Style.Fill.BackgroundColor.SetColor(Color.LightBlue);

                        }
                        // The consignee is in column 2 in this layout.
                        if (pkg.hasOpt == "false")
                        {
                            sheet2.Cells[row, 2].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            sheet2.Cells[row, 2].Style.Fill.BackgroundColor.SetColor(Color.IndianRed);
                        }
                        row++;

                    }
                    using (ExcelRange rng = sheet2.Cells[string.Format("A1:P{0}", row)])
                    {
                        rng.AutoFitColumns();
                    }
                    sheet2.Column(14).Hidden = true;
                }
                Console.WriteLine("wrote all the rows");


                // GetAsByteArray packs the finished workbook into bytes while the package is still
                // open; the MemoryStream wraps them from position 0, and the package is disposed
                // when the using block exits on return.
                return new System.IO.MemoryStream(package.GetAsByteArray());

            }
        }
        /// <summary>
        /// Writes one row's edited figures into the package's Redis hash; value, duty, vat, ttvalue
        /// and dutyPercent are the fields it sets. The hash is read before any field is written
        /// because ttvalue needs the cached freight and insurance.
        /// </summary>
        private static void UpdatePackage(Package package)
        {
            // Uses the shared connection from RedisService and its default database.
            var redis = RedisService.Connection;
            var redisCon = redis.GetDatabase();
            // The cached freight and insurance are taken from this hash for "ttvalue" below.
            var incomepackage = redisCon.HashGetAll("packages:" + package.TrackingNo);
            // Fields are stored as text from ToString, so the current culture decides the decimal
            // separator.
            redisCon.HashSet("packages:" + package.TrackingNo, "value", package.Value.ToString());
            redisCon.HashSet("packages:" + package.TrackingNo, "duty", package.Duty.ToString());
            redisCon.HashSet("packages:" + package.TrackingNo, "vat", package.Vat.ToString());
            // The sheet's CIF(TT) column, which the export builds from freight + ttvalue +
            // insurance, is stored back under "ttvalue" less the cached freight and insurance.
            decimal? ttvalue = package.ValueTtd - Convert.ToDecimal((string)incomepackage.FirstOrDefault(e => e.Name == "freight").Value)
                - Convert.ToDecimal((string)incomepackage.FirstOrDefault(e => e.Name == "insurance").Value);
            // Worked through: CIF(TT) 960 with cached freight 50 and insurance 10 stores "900". A
            // field missing from the hash comes back as a null value, which becomes a null string,
            // and Convert.ToDecimal turns that into 0, so nothing is subtracted for it.
            redisCon.HashSet("packages:" + package.TrackingNo, "ttvalue", ttvalue.ToString());
            // The duty percent is stored as the fraction read from the sheet, such as 0.2 for 20%.
            redisCon.HashSet("packages:" + package.TrackingNo, "dutyPercent", package.DutyPercent.ToString());

        }
        /// <summary>
        /// Opens the workbook at filePath and writes its rows into Redis. Sheets are processed
        /// unprocessed first, then mail, then cargo, so if a tracking number appears on more than
        /// one sheet, the cargo sheet's values are the ones left in the hash.
        /// </summary>
        public void VerifyManifest(int mid, String filePath)
        {
            FileInfo newFile = new FileInfo(filePath);
            using(ExcelPackage package = new ExcelPackage(newFile))
            {
                ExcelWorksheets sheets = package.Workbook.Worksheets;
                // Writes each sheet name to the console.
                foreach (var s in sheets)
                {
                    Console.WriteLine(s.Name);
                }
                // These positions follow the order the export adds its sheets in. A manifest
                // exported with a type other than 1 has only the cargo sheet, so the mail and
                // unprocessed sheets are looked up and processed only where the workbook has them.
                ExcelWorksheet mailSheet = sheets.Count > 1 ? sheets[2] : null;
                // The first sheet is always taken as cargo, so a workbook with no sheets fails
                // here.
                ExcelWorksheet cargoSheet = sheets[1];
                ExcelWorksheet unProcSheet = sheets.Count > 2 ? sheets[3] : null;
                // Unprocessed rows use the short layout, keyed on column 14.
                if (unProcSheet != null)
                    ProcessSheet(unProcSheet, "unproc");
                // Mail rows share the cargo column layout, keyed on column 17.
                if (mailSheet != null)
                    ProcessSheet(mailSheet, "mail");
                ProcessSheet(cargoSheet, "cargo");
            }
        }
        /// <summary>
        /// Turns each data row into a Package and passes it to UpdatePackage. type "unproc" selects
        /// the 14-column layout; any other value, "mail" and "cargo" included, uses the 17-column
        /// layout.
        /// </summary>
        private static void ProcessSheet(ExcelWorksheet sheet, string type)
        {
            // Row 1 holds the headers, so reading starts at row 2 and runs to the last used row.
            // Dimension is read on every pass, so a sheet with no cells at all would fail here.
            int row = 2;
            // Dimension.End.Row is the last row with any cell in use, hidden columns included, so
            // trailing rows that only have styling may also be visited and then skipped as blank.
            while (row <= sheet.Dimension.End.Row)
            {
                // A new Package for each row, so no value carries over from the row before.
                Package package = new Package();
                if (type == "unproc")
                {
                    // Convert.ToString returns "" for an empty cell, so Trim is safe and a row
                    // without a tracking number is skipped.
                    string ttno = Convert.ToString(sheet.Cells[row, 14].Value);
                    if (string.IsNullOrEmpty(ttno.Trim()))
                    {
                        row++;
                        continue;
                    }
                    package.TrackingNo = sheet.Cells[row, 14].Value.ToString();
                    package.Weight = Convert.ToDecimal(sheet.Cells[row, 3].Value);
                    package.Value = Convert.ToDecimal(sheet.Cells[row, 4].Value);
                    package.ValueTtd = Convert.ToDecimal(sheet.Cells[row, 5].Value);
                    package.Duty = Convert.ToDecimal(sheet.Cells[row, 7].Value);
                    package.Vat = Convert.ToDecimal(sheet.Cells[row, 8].Value);
                    package.Opt = Convert.ToDecimal(sheet.Cells[row, 9].Value);
                    package.DutyPercent = Convert.ToDecimal(sheet.Cells[row, 12].Value);
                    // The fields above come from the short layout: weight C, value D, CIF(TT) E
                    // into ValueTtd, duty G, VAT H, OPT I, duty percent L. Convert.ToDecimal turns
                    // an empty cell into 0.
                    UpdatePackage(package);
                }
                else
                {
                    // In the 17-column layout the tracking number is in hidden column 17.
                    string ttno = Convert.ToString(sheet.Cells[row, 17].Value);
                    if (string.IsNullOrEmpty(ttno.Trim()))
                    {
                        row++;
                        continue;
                    }
                    package.TrackingNo = sheet.Cells[row, 17].Value.ToString();
                    package.Weight = Convert.ToDecimal(sheet.Cells[row, 5].Value);
                    package.Value = Convert.ToDecimal(sheet.Cells[row, 7].Value);
                    package.ValueTtd = Convert.ToDecimal(sheet.Cells[row, 8].Value);
                    package.Duty = Convert.ToDecimal(sheet.Cells[row, 10].Value);
                    package.Vat = Convert.ToDecimal(sheet.Cells[row, 11].Value);
                    package.Opt = Convert.ToDecimal(sheet.Cells[row, 12].Value);
                    package.DutyPercent = Convert.ToDecimal(sheet.Cells[row, 15].Value);
                    // The fields above come from the full layout: weight E, value G, CIF(TT) H
                    // into ValueTtd, duty J (the formula's saved value), VAT K, OPT L, duty
                    // percent O; the fixed VAT rate in P is not read.
                    UpdatePackage(package);
                }

                // Also reached after a normal row; blank rows move on through their own row++ and
                // continue.
                row++;
            }
        }
    }
}
