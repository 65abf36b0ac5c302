/*
 * Exposes manifest operations as named asynchronous delegates that share one ManifestService and
 * one XlsServices, both created per Functions() call. Each delegate unpacks its request
 * dictionary, works through those services and answers with a fresh response dictionary.
 * Exceptions raised in a delegate's try block become an "error" entry, and exportManifest,
 * verifyManifest and createAwb append the stack trace to that text. The stage-changing delegates
 * read a manifest, compare its StageId, change fields and save with Update, so through them a
 * stage only moves forward. The other delegates export packages to a spreadsheet, email that
 * spreadsheet, send a notification email, or fill a PDF air waybill form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Services;
using QuabeVan.Domain;
using Newtonsoft.Json;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using iTextSharp.text.pdf;
using System.Data;
using System.IO;
namespace QuabeVan.NodeFunctions
{
    public class ManifestFunctions : INodeFunctionSet
    {
        public object Functions()
        {
            var manifestService = new ManifestService();
            var excelService = new XlsServices();
            return new {
                    createManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        // As in every delegate here, this cast runs before the try block, so a
                        // non-dictionary input faults the returned task instead of producing an
                        // "error" entry.
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();

                        try
                        {

                            string username =(string) requestDictionary["username"];
                            // "mtype" must arrive as a boxed int. A long or double throws
                            // InvalidCastException and is reported through the catch.
                            int manifestType= (int)requestDictionary["mtype"];

                            Console.WriteLine("{0} is trying to create a manifest {1}.",username, manifestType);

                            // CreateManifest signals refusal with a negative id that matches a
                            // CreateErrorMessages value. The id is echoed in the reply either way,
                            // so the caller can branch on its sign.
                            var manifestId = manifestService.CreateManifest(username, manifestType);
                            responseDictionary.Add("manifestId", manifestId);

                            if (manifestId < 0 )
                            {
                                // A negative id that matches neither known code keeps this empty
                                // message.
                                string message = "";
                                if(manifestId== (int)ManifestService.CreateErrorMessages.PreviousManifestOpen)
                                {
                                    message = "There is a previous manifest open.";
                                }
                                else if(manifestId == (int)ManifestService.CreateErrorMessages.IncompleteManifest)
                                {
                                    message = "There are incomplete manifest. Please complete them. ";
                                }
                                responseDictionary.Add("message", message);

                            }
                            else 
                            {
                                // StageName is set only on the object returned to the caller; this
                                // branch makes no Update call, so nothing is saved.
                                var manifest = manifestService.GetManifestById(manifestId);
                                manifest.StageName = "Open";
                                responseDictionary.Add("manifest", manifest);
                                responseDictionary.Add("message", "Manifest succesfully created!");
                            }
                           
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    getManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {

                           int  mid = (int)requestDictionary["mid"];
                           // Whatever GetManifestById returns is passed back as it is, with no
                           // found or not-found check here.
                           var manifest = manifestService.GetManifestById(mid);
                           responseDictionary.Add("manifest", manifest);
                           return responseDictionary;

                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    getManifestsByType = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {

                           int manifestType = (int)requestDictionary["mtype"];

                           var listing = manifestService.GetManifestByType(manifestType);

                           responseDictionary.Add("listing", listing);
                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    closeManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                             string username = (string)  requestDictionary["username"];
                             int mid = (int)             requestDictionary["mid"];
                             // m is used without a null check. If GetManifestById returns null for
                             // an unknown mid, the next line throws and the caller gets an "error"
                             // entry.
                             var m = manifestService.GetManifestById(mid);
                             // Stages compare as ordered ints. Any stage below Closed moves to
                             // Closed and records who prepared it. Closed or any later stage
                             // leaves the record untouched and is only reported as already closed.
                             if(m.StageId < (int)ManifestStage.Stage.Closed)
                             {
                                m.StageId = (int)ManifestStage.Stage.Closed;
                                m.PreparedBy = username;
                                manifestService.Update(m);
                                responseDictionary.Add("message", "Manifest Succesfully Closed");
                             }
                             else
                             {
                                responseDictionary.Add("message", "Manifest already closed."); 
                             }
                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    shipManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                             string username = (string)  requestDictionary["username"];
                             int mid =         (int)      requestDictionary["mid"];
                             string awb =      (string)   requestDictionary["awb"];
                             var m = manifestService.GetManifestById(mid);
                             // Any StageId below the literal 3 jumps straight to 3 in a single
                             // save, which also records the preparer, the local ship time and the
                             // AWB. A value of 3 or above changes nothing.
                             if (m.StageId < 3)
                             {
                                 m.StageId = 3;
                                 m.PreparedBy = username;
                                 m.ShipDate = DateTime.Now;
                                 m.Awb = awb;
                                 Console.WriteLine("The AWB IS {0}", awb);
                                 manifestService.Update(m);
                                 responseDictionary.Add("message", "Manifest Shipped");
                             }
                             else
                             {
                                 responseDictionary.Add("message", "Manifest already shipped.");
                             }
                           
                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    exportManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            Console.WriteLine("in the c# now");
                            // Logs every request key so traces show what the caller sent; this has
                            // no effect on the result.
                            foreach(var key in requestDictionary.Keys)
                            {
                                Console.WriteLine("found key "+key);
                            }
                           int mid = (int)       requestDictionary["mid"];
                           string path = (string) requestDictionary["dir_loc"];
                           string data = (string)requestDictionary["packages"];

                           // "packages" must be a JSON array of PackageDTO. The text "null"
                           // deserializes to null, and the Length call then throws, which the
                           // catch reports.
                           var packages = JsonConvert.DeserializeObject<PackageDTO[]>(data);

                           Console.WriteLine(packages.Length);
                           // ExportManifest writes the spreadsheet under the given directory, and
                           // its returned string is passed back unchanged under "file".
                           string file = excelService.ExportManifest(mid, packages.ToList(), path);
                           responseDictionary.Add("file", file);

                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message+" "+e.StackTrace);
                            return responseDictionary;
                        }
                    }),
                    emailManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                           int mid =            (int)       requestDictionary["mid"];
                           string email =       (string)    requestDictionary["email"];
                           string name   =      (string)    requestDictionary["name"];
                           string filePath   =  (string)    requestDictionary["dir_loc"];
                           string data =        (string)    requestDictionary["packages"];

                           var packages = JsonConvert.DeserializeObject<PackageDTO[]>(data);
                           string mfilename = "";
                           // The export result and the name delivered through the out parameter
                           // together build the attachment below; mfilename's empty start value is
                           // overwritten.
                           var    file =        excelService.ExportManifestToStream(mid, packages.ToList(), filePath, out mfilename);

                            Console.WriteLine(string.Format("about to email the file {0}",file));
                            MailAddress fromAddress = new MailAddress("manifests@cargo.example", "Cargo Manifest Service");
                            MailAddress mailTo = new MailAddress(email, name);
                            // The host comes from the SMTP_HOST environment variable when it is
                            // set, otherwise from a fixed fallback, always on port 587.
                            SmtpClient smtp = new SmtpClient(Environment.GetEnvironmentVariable("SMTP_HOST") ?? "smtp.sendgrid.net", 587);
                            NetworkCredential credentials
                                = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");

                            smtp.Credentials = credentials;

                            // The two using statements dispose the message, which also disposes
                            // its attachment, and then the SMTP client, whether sending finishes
                            // or throws.
                            using (MailMessage message = new MailMessage(fromAddress, mailTo)
                            {
                                Subject = string.Format("Manifest {0}", mid),
                                Body = "Please see attached manifest excel file for package details.",
                            })
                            using (smtp)
                            {
                                
                                Attachment attachment = new Attachment(file, mfilename);
                                // Base64 transfer encoding keeps the binary spreadsheet intact in
                                // transit.
                                attachment.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                                message.Attachments.Add(attachment);
                                message.IsBodyHtml = true;
                                // Send blocks until the server accepts or rejects the message. A
                                // rejection throws and ends in the catch.
                                smtp.Send(message);
                                Console.WriteLine("Email sent....");
                            } 

                            // Success returns an empty dictionary, so the caller checks only for
                            // "error".
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    sendNotification = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {

                           string emailContent = (string)requestDictionary["email"];
                           string emailAddress =  (string)requestDictionary["toPerson"];
                           string name =          (string)requestDictionary["name"];
                           // The caller supplies the whole message body under "email", and the
                           // subject is fixed.
                           EmailService.SendMail(emailAddress, name, "New Package Alert", emailContent);
                           responseDictionary.Add("sent", true);
                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    verifyManifest = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            
                           int    mid =       (int)      requestDictionary["mid"];
                           string path =      (string)   requestDictionary["file"];
                           Console.WriteLine(string.Format("path in .net is {0}", path));
                           // VerifyManifest's outcome is not added to the reply. The caller sees
                           // only an empty dictionary or an "error" entry.
                           excelService.VerifyManifest(mid, path);
                           return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message + " " + e.StackTrace);
                            return responseDictionary;
                        }

                    }),
                    createAwb = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {

                            int       mid =      (int)       requestDictionary["mid"];
                            // The manifest is loaded first because its ManifestId names the output
                            // file and its Awb fills the form.
                            Manifest manifest =  manifestService.GetManifestById(mid);

                            // These request strings are what the form receives; the sums computed
                            // from stored packages below are not used for it.
                            string weight =     (string)    requestDictionary["totalWeight"];
                            string value =      (string)    requestDictionary["totalValue"];
                            string pieces =     (string)    requestDictionary["pieces"];


                            string template =   (string)    requestDictionary["template"];
                            // The template path also decides the output folder, because the filled
                            // file is saved beside the template.
                            var reader = new PdfReader(template);

                            string filename = manifest.ManifestId + "_Awb";


                            var packages = new PackageService().GetManifestPackages(mid);
                            // The summed pieces, weight and value of the stored packages appear
                            // only in the console line below.
                            var piecesCount = packages.Sum(p => p.Pieces);
                            var totalWeight = packages.Sum(p => p.Weight);
                            var totalValue = packages.Sum(p => p.Value);


                            Console.WriteLine(string.Format("{0} - {1} - {2} -{3}", manifest.ManifestId, piecesCount, totalValue, totalWeight));
                            // Builds the output path with a backslash separator. For template
                            // C:\forms\awb.pdf and ManifestId 57 it gives C:\forms\57_Awb.pdf,
                            // which FileMode.Create overwrites if it already exists.
                            var savedPath = Path.GetDirectoryName(template)+ @"\"+filename+".pdf";

                            Console.WriteLine(string.Format("{0}", savedPath));
                            PdfStamper stamper = new PdfStamper(reader, new FileStream(savedPath, FileMode.Create));

                            AcroFields wrFields = stamper.AcroFields;

                            wrFields.SetField("MID", mid.ToString());

                            wrFields.SetField("peices", pieces);
                            wrFields.SetField("Text3", manifest.Awb);
                            // Unit and currency markers are stripped from the request text, so
                            // "120 LBS" becomes "120" and "$1,500" becomes "1,500". A null value
                            // throws NullReferenceException here.
                            wrFields.SetField("weightLb", weight.Replace("LBS","").Trim());
                            wrFields.SetField("total", value.Replace("$","").Trim());
                            // The "d" format gives the short date pattern of the current culture.
                            wrFields.SetField("date", DateTime.Now.ToString("d"));
                            wrFields.SetField("loc", "Miami");
                            // A missing ship date is filled with the current time only on this
                            // in-memory object. The form always gets a date, while the stored
                            // manifest is not updated.
                            if(!manifest.ShipDate.HasValue)
                                manifest.ShipDate = DateTime.Now;
                            wrFields.SetField("flightDate", manifest.ShipDate.Value.ToShortDateString());
                            // Fixed text written into this field on every run.
                            wrFields.SetField("Text5", "ITN:X20180713985515(2PCS)OTHERS UNDER SEC.30.37" );

                            // Flattening turns the filled fields into plain page content that can
                            // no longer be edited.
                            stamper.FormFlattening = true;

                            // Close writes the finished PDF and closes the FileStream passed to
                            // the stamper, so the file is complete only after this call.
                            stamper.Close();


                            // Only the file name goes back, so the caller must already know the
                            // template's folder to locate the file.
                            responseDictionary.Add("filename", Path.GetFileName(savedPath));
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message + " " + e.StackTrace);
                            return responseDictionary;
                        }

                    })

                };


        }
    }

}
