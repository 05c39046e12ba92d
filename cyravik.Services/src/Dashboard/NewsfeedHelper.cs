/*
 * Fetches the product RSS feed and caches it in a static list of dashboard news items.
 * RetrieveRssNewsfeed builds the feed URL from the global brand profile and the active license and
 * lets an OverrideNewsfeedUrl app setting replace it. It then turns each feed entry into a
 * DashboardNewsItem with sanitized HTML and a base64 image. The cached list is replaced only after
 * every entry converts, and the method returns how many items it stored.
 */
namespace cyravik.Services.Dashboard
{
    using cyravik.Branding;
    using cyravik.Contract.Operations.DashboardFunctions;
    using cyravik.Contract.Operations.ObjectFunctions;
    using cyravik.Services.Branding;
    using cyravik.Services.Helper;
    using cyravik.Services.Licensing;
    using log4net;
    using ServiceStack;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Drawing;
    using System.Linq;

    public class NewsfeedHelper
    {
        /// <summary>
        /// Null until the first successful retrieval; a failed retrieval keeps the previous list.
        /// </summary>
        internal static List<DashboardNewsItem> NewsItems { get; private set; }
        protected static readonly ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Returns the number of items cached, or 0 when no URL is set or reading the feed throws.
        /// </summary>
        public static int RetrieveRssNewsfeed()
        {
            var count = 0;
            var rssUrl = string.Empty;
            if (!string.IsNullOrEmpty(ServerBrandManager.GlobalProfile.ProductNewsfeedRssUrl))
            {
                rssUrl = ServerBrandManager.GlobalProfile.ProductNewsfeedRssUrl;
                string channelExtension = "";
                // For the CYRAVIK brand with an NFR or DEVELOPER license, a suffix is added to
                // the base URL so a separate channel feed is read.
                if (ServerBrandManager.GlobalProfile.BrandName.EqualsIgnoreCase("CYRAVIK")
                    && (LicenseChecker.ActiveServerLicense.ProductLicense.ProductType.Equals("NFR", StringComparison.InvariantCultureIgnoreCase)
                        || LicenseChecker.ActiveServerLicense.ProductLicense.ProductType.Equals("DEVELOPER", StringComparison.InvariantCultureIgnoreCase))
                    )
                {
                    // for test purposes only---> we will suppress all other news and show only dev posts
                    channelExtension = "-channel";
                }
                // Example: a profile URL B becomes B/feed/, or B-channel/feed/ when the channel
                // suffix applies.
                rssUrl = $"{rssUrl}{channelExtension}/feed/";
            }

            var overrideUrl = System.Configuration.ConfigurationManager.AppSettings["OverrideNewsfeedUrl"];
            if (!string.IsNullOrEmpty(overrideUrl))
            {
                // The override replaces the whole URL and is used as-is, without the /feed/ or
                // channel suffix.
                rssUrl = overrideUrl;
            }

            if (!string.IsNullOrEmpty(rssUrl))
            {
                var items = new List<DashboardNewsItem>();
                // Items collect in a local list, so an exception partway through leaves the
                // previous NewsItems in place.
                try
                {
                    var feed = CodeHollow.FeedReader.FeedReader.Read(rssUrl);
                    foreach (var entry in feed.Items)
                    {
                        // Entries without a publishing date get DateTime.MinValue.
                        var dashboardNewsItem = new DashboardNewsItem {
                            Title = entry.Title,
                            DatePublished = entry.PublishingDate ?? DateTime.MinValue,
                            SourceLink = entry.Link
                        };

                        // sanitize and remove read-more-anchors from html content
                        var readMoreLink = string.Empty;
                        var sanitizer = new HtmlHelper();
                        // Besides the sanitized content, the helper returns the read-more link
                        // through the out parameter, and that link is then tested as an image
                        // source.
                        dashboardNewsItem.Content = sanitizer.GetSanitizedHtmlWithoutLastParagraph(entry.Content, out readMoreLink);

                        // get and store thumbnail from a whitelisted url or logo from current brand
                        if (!string.IsNullOrEmpty(readMoreLink) && HtmlHelper.IsWhitelistedImageUrl(readMoreLink))
                        {
                            // Downloaded bytes are turned into a 150x150 thumbnail stored as
                            // base64; a null download leaves ImageBase64 unset.
                            var fileBytes = ServiceStack.HttpUtils.GetBytesFromUrl(readMoreLink, "*/*");
                            if (fileBytes != null)
                            {
                                using (var image = ImageHelper.GetThumbnail(fileBytes, 150, 150))
                                {
                                    dashboardNewsItem.ImageBase64 = ImageHelper.ConvertImageToBase64(image);
                                }                                        
                            }
                        }
                        else
                        {
                            // Without a whitelisted link, the current brand's LOGO_256 resource
                            // supplies the image.
                            using (var image = (Image)BrandManager.CurrentProfile.ResManager.GetObject("LOGO_256"))
                            {
                                ImageHelper.GetThumbnail(image, 150, 150);
                                dashboardNewsItem.ImageBase64 = ImageHelper.ConvertImageToBase64(image);
                            }

                        }


                        items.Add(dashboardNewsItem);
                    }

                    NewsItems = items;
                    count = items.Count;
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so count stays 0 and callers see no
                    // error.
                    _log.Error($"Error retrieving RSS news feed from {rssUrl}. Details: ", ex);
                }
            }
            else
            {
                _log.Warn($"Product RSS news feed is not specified!");
            }
            
            return count;
        }

    }
}
