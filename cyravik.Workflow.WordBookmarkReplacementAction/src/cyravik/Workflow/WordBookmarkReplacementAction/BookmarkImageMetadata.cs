/*
 * Holds the values kept for one bookmark picture: its Id, RelationshipId, ContentType and
 * DummyFileName, pixel width and height, and horizontal and vertical DPI.
 */
using cyravik.Contract.Common;

namespace cyravik.Workflow.WordBookmarkReplacementAction
{
    internal class BookmarkImageMetadata
    {
        internal string Id { get; set; }
        internal string RelationshipId { get; set; }
        internal string ContentType { get; set; }
        internal string DummyFileName { get; set; }
		internal int ImgWidthInPixels { get; set; }
		internal int ImgHeightInPixels { get; set; }
		internal float ImgHorzDpi { get; set; }
		internal float ImgVertDpi { get; set; }
	}
}
