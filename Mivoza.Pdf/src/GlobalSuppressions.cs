using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage("Major Code Smell", "S3329:Cipher Block Chaining IVs should be unpredictable", Justification = "<Pending>", Scope = "member", Target = "~M:Mivoza.Pdf.PdfEncryptData.CreateWithAes128(System.String,System.String,System.String,System.Int32,Mivoza.Pdf.UserPermissions)~Mivoza.Pdf.PdfEncryptData")]
[assembly: SuppressMessage("Major Code Smell", "S1244:Floating point numbers should not be tested for equality", Justification = "<Pending>", Scope = "module")]
