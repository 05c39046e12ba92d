using Mivoza.Pdf.Render.NetStandard;
using Xunit;

namespace PdfRender.Tests
{
    public class CMapTests
    {
        [Fact]
        public void PredefinedCMapByNameMapsUnicodeToCid()
        {
            CMap cmap = CMap.GetObject("/UniJIS-UCS2-H");

            int numBytes;
            int code = cmap.CodespaceMap(new byte[] { 0x30, 0x42 }, 0, out numBytes);

            Assert.Equal(2, numBytes);
            Assert.Equal(843, cmap.MappingIndex(code));   // HIRAGANA LETTER A in Adobe-Japan1
            Assert.Equal(34, cmap.MappingIndex(0x41));    // 'A'
        }

        [Fact]
        public void LongRunOfSingleCodesKeepsEachCid()
        {
            // A cidchar section as a large embedded CMap has it: 40000 consecutive codes, each
            // onto a CID that does not follow its neighbour's.
            CMap cmap = new CMap();
            for (int code = 0; code < 40000; code++)
                cmap.AddPartialMapping((ushort)code, (ushort)code, CMapMappingKind.x, (ushort)(code * 3));
            cmap.SortMapping();

            for (int code = 0; code < 40000; code++)
                Assert.Equal((ushort)(code * 3), cmap.MappingIndex(code));
        }

        [Fact]
        public void IdentityCMapMapsCodeToSameCid()
        {
            CMap cmap = CMap.GetPredefined(true, 2);

            int numBytes;
            int code = cmap.CodespaceMap(new byte[] { 0x12, 0x34 }, 0, out numBytes);

            Assert.Equal("Identity-H", cmap.Name);
            Assert.Equal(0x1234, cmap.MappingIndex(code));
        }
    }
}
