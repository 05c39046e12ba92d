using System.IO;
using System.Reflection;

namespace dratelor.zenralia.Common.Helper
{
  #region Helper class
  public class clsHelper
  {

    /// <summary>
    /// resourceName must be the full manifest name (namespace, folder path and file name), and it
    /// is looked up in this assembly only.
    /// </summary>
    public static string ReadTextFromResources(string resourceName)
    {
      // Helper method via stackoverflow to read a resource text file (Key="Build action"/Value="Embedded resource")
      // http://stackoverflow.com/questions/3314140/how-to-read-embedded-resource-text-file      
      string text;
      var assembly = Assembly.GetExecutingAssembly();
      Stream resourceStream = null;
      resourceStream = assembly.GetManifestResourceStream(resourceName);
      // An unknown name yields a null stream, and the StreamReader constructor then throws.
      using (var reader = new StreamReader(resourceStream))
      {
        text = reader.ReadToEnd();
      }
      return text;
    }

  }
  #endregion
}
