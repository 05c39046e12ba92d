using System;
using System.Runtime.Serialization;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.Web
{
   /// <summary>
   /// Routes that accept HEAD only, used for connectivity checks, with an optional system filter.
   /// </summary>
   [Route("/web", Verbs = "HEAD")]
   [Route("/web/{FilterByRegisteredSystem}", Verbs = "HEAD")]
   [Route("/index", Verbs = "HEAD")]
   [Route("/debug", Verbs = "HEAD")]
   [Route("/testconnection", Verbs = "HEAD")]
   public class Web_TestConnection
   {

      /// <summary>
      /// The class has no DataContract attribute, so this DataMember attribute does not take effect
      /// under DataContract serialization.
      /// </summary>
      [DataMember(Order = 10)]
      public String FilterByRegisteredSystem { get; set; }

   }

   /// <summary>
   /// The error page model for the web client, which reuses the branding fields of the login page.
   /// </summary>
   [DataContract]
   public class Web_ErrorResponse : IHasResponseStatus
   {

      /// <summary>
      /// Orders skip 12 and run 11, 13, 14 and upward. Only relative order matters.
      /// </summary>
      [DataMember(Order = 11)]
      public String ErrorHeader { get; set; }


      /// <summary>
      /// The error message body.
      /// </summary>
      [DataMember(Order = 13)]
      public String ErrorText { get; set; }


      /// <summary>
      /// Gets or sets the URL prefix.
      /// </summary>
      /// <value>
      /// The URL prefix.
      /// </value>
      [DataMember(Order = 14)]
      public String UrlPrefix { get; set; }

      /// <summary>
      /// Gets or sets the version.
      /// </summary>
      /// <value>
      /// The version.
      /// </value>
      [DataMember(Order = 15)]
      public String Version { get; set; }

      /// <summary>
      /// Gets or sets the color1.
      /// </summary>
      /// <value>
      /// The color1 hex.
      /// </value>
      [DataMember(Order = 16)]
      public String Color1 { get; set; }

      /// <summary>
      /// Gets or sets the color2.
      /// </summary>
      /// <value>
      /// The color2 hex.
      /// </value>
      [DataMember(Order = 17)]
      public String Color2 { get; set; }

      /// <summary>
      /// Gets or sets the title.
      /// </summary>
      /// <value>
      /// The title.
      /// </value>
      [DataMember(Order = 18)]
      public String Title { get; set; }

      /// <summary>
      /// Order 1 serializes the status first.
      /// </summary>
      [DataMember(Order = 1)]
      public ServiceStack.ResponseStatus ResponseStatus { get; set; }
   }
}
