using System;
using System.IO;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Licensing;
using Mivoza.Pdf;
using Mivoza.Pdf.Core.Cos;
using ServiceStack;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class LicenceTests
    {
        private readonly AdminHost _host;

        public LicenceTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void UnsignedLicenceUploadIsRefused()
        {
            var guid = Guid.NewGuid();
            var details = new License { LicenseGuid = guid, ProductVersion = "5.0", ProductType = "DVADMIN", ProductBaseName = "Admin" }.ToJson();
            var document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            // The licence data travels in custom entries of the PDF's document information
            // dictionary.
            document.DocumentInformation.CosDictionary["/dvLicenseGuid"] = new PdfCosString(guid.ToString());
            document.DocumentInformation.CosDictionary["/dvLicenseDetails"] = new PdfCosString(details);
            document.DocumentInformation.CosDictionary["/dvLicenseKey"] = new PdfCosString(Convert.ToBase64String(new byte[128]));
            var pdf = new MemoryStream();
            document.Save(pdf);
            // Rewound after saving; otherwise the upload would read from the end of the stream and
            // send nothing.
            pdf.Position = 0;

            var adminFolder = Path.GetDirectoryName(typeof(cyravik.Admin.Program).Assembly.Location);
            var session = _host.Login();
            using (var client = _host.Client())
            {
                // The upload targets the admin's own product folder.
                var ex = Assert.Throws<WebServiceException>(() => client.PostFileWithRequest<UploadLicenseResponse>(pdf, "licence.pdf",
                    new UploadLicense { ProductFolderName = new DirectoryInfo(adminFolder).Name, SessionGuid = session }));
                // Without the licence key the signature cannot be checked: the licence is not read and is refused.
                Assert.Contains("\"ErrorCode\":\"LicenseInvalidException\"", ex.ResponseBody);
                Assert.Contains("wrong format", ex.ResponseBody);
            }
            // A refused licence is not stored under its Admin_DVADMIN_<guid>.pdf name.
            Assert.False(File.Exists(Path.Combine(adminFolder, "license", "Admin_DVADMIN_" + guid + ".pdf")));
        }
    }
}
