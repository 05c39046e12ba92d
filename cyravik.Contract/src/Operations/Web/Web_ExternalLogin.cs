using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.Web
{
   /// <summary>
   /// Provides the web client with the data for an external login redirect page. The route accepts
   /// GET only.
   /// </summary>
   [DataContract]
   [Description("Retrieve the external redirecting page for web client")]
   [ServiceStack.Route("/externallogin", Verbs = "GET")]
   public class Web_ExternalLogin : IRequiresDvSession
   {
      /// <summary>
      /// Selects which authentication module configuration supplies the redirect.
      /// </summary>
      [DataMember(Order = 10)]
      public Int32 AuthenticationModuleConfigurationId { get; set; }

      /// <summary>
      /// A plain integer, not an enum, so the contract does not restrict its values.
      /// </summary>
      [DataMember(Order = 11)]
      public Int32 ClientType { get; set; }

      /// <summary>
      /// The language for the page texts.
      /// </summary>
      [DataMember(Order = 12)]
      public String Language { get; set; }

      /// <summary>
      /// The session GUID identifying the current user session.
      /// </summary>
      [DataMember(Order = 1)]
      public Guid SessionGuid { get; set; }
   }



   /// <summary>
   /// The data the web client needs to render the redirect page.
   /// </summary>
   [DataContract]
   public class Web_ExternalLoginResponse : IHasResponseStatus
   {
      /// <summary>
      /// The external address the user is sent to.
      /// </summary>
      [DataMember(Order = 7)]
      public String RedirectUrl { get; set; }

      /// <summary>
      /// The label for the redirect button.
      /// </summary>
      [DataMember(Order = 8)]
      public String RedirectButtonText { get; set; }

      /// <summary>
      /// Shares Order 9 with MessageHeader. When DataMember orders are equal, the members are
      /// ordered alphabetically.
      /// </summary>
      [DataMember(Order = 9)]
      public String MessageText { get; set; }

      /// <summary>
      /// Gets or sets the URL prefix.
      /// </summary>
      /// <value>
      /// The URL prefix.
      /// </value>
      [DataMember(Order = 10)]
      public String UrlPrefix { get; set; }

      /// <summary>
      /// Gets or sets the version.
      /// </summary>
      /// <value>
      /// The version.
      /// </value>
      [DataMember(Order = 11)]
      public String Version { get; set; }

      /// <summary>
      /// Gets or sets the color1.
      /// </summary>
      /// <value>
      /// The color1 hex.
      /// </value>
      [DataMember(Order = 12)]
      public String Color1 { get; set; }

      /// <summary>
      /// Gets or sets the color2.
      /// </summary>
      /// <value>
      /// The color2 hex.
      /// </value>
      [DataMember(Order = 13)]
      public String Color2 { get; set; }

      /// <summary>
      /// Gets or sets the title.
      /// </summary>
      /// <value>
      /// The title.
      /// </value>
      [DataMember(Order = 14)]
      public String Title { get; set; }

      /// <summary>
      /// The culture string the client uses for formatting.
      /// </summary>
      [DataMember(Order = 15)]
      public String Culture { get; set; }

      /// <summary>
      /// The status of the response, including error information if any.
      /// </summary>
      [DataMember(Order = 16)]
      public ServiceStack.ResponseStatus ResponseStatus { get; set; }

      /// <summary>
      /// The login link shown on the page.
      /// </summary>
      [DataMember(Order = 17)]
      public String LoginUrl { get; set; }

      /// <summary>
      /// Shares Order 16 with ResponseStatus. Tied orders serialize alphabetically, so this comes
      /// after LoginText.
      /// </summary>
      [DataMember(Order = 16)]
      public String LoginText { get; set; }

      /// <summary>
      /// Gets or sets the message header.
      /// </summary>
      /// <value>
      /// The message header.
      /// </value>
      [DataMember(Order = 9)]
      public String MessageHeader { get; set; }
   }
}
