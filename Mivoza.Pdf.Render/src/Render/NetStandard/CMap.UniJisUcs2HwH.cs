namespace Mivoza.Pdf.Render.NetStandard
{
    partial class CMap
    {
        private static CMap GetPredefinedCMAP_UniJis_ucs2_Hw_H()
        {
            CMap file = new CMap();
            file.Name = "UniJIS-UCS2-HW-H";
            file.Predefined = true;
            file.Codespaceranges.Add(new CodespaceRange(0, 0, 0));
            // Each row holds a character code, a packed value, and a glyph id.
            ushort[,] mappings = new ushort[,] { { 32, 237, 0xe7 }, { 92, 0, 0x220f }, { 93, 133, 0x124 }, { 0xa5, 0, 0x123 } };
            int count; ushort[] ids;
            {
                count = mappings.GetLength(0);
                for (int index = 0; index < count; index++)
                {
                    // The middle column packs two values: the upper bits shifted right by two, and
                    // the low two bits as the CMapMappingKind. For example, 237 gives 59 and context
                    // 1, and 133 gives 33 and context 1.
                    file.Mappings.Add(new CMapRangeMapping(mappings[index, 0], (ushort)(mappings[index, 1] >> 2), (CMapMappingKind)(mappings[index, 1] & 3), mappings[index, 2]));
                }
            }
            ids = new ushort[1];
            // The new array holds one element left at zero, so glyph id 0 is added.
            file.Dstringtable.AddRange(ids);
            return file;
        }
    }
}
