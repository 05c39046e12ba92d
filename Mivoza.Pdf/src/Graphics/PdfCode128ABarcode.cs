/*
 * Defines a Code 128 barcode variant whose input alphabet is char 0 through '_' plus a handful of
 * Latin-1 marker characters. It builds on PdfCode128Barcode and changes only three things: the
 * start character, the string of accepted characters and the per-character entries in symbolTable.
 * Initialize first runs the base setup and then writes its own values, so its entries are applied
 * after the base ones. GetDataToEncode passes the input through untouched, so the characters the
 * caller supplies are the characters looked up in symbolTable. Everything else is inherited.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Adds no fields of its own beyond the marker constants; all state it touches (isMixedBarcode,
    /// startSymbol, allowedSymbols, symbolTable) comes from the base class.
    /// </summary>
    public class PdfCode128ABarcode : PdfCode128Barcode
    {

        /// <summary>
        /// Marker characters in the Latin-1 range stand in for Code 128 control codes inside the
        /// data string. Each must match a key in symbolTable below.
        /// </summary>
        internal const char ShiftSymbol = '\u00F4', CodeCSymbol = '\u00FC', CodeBSymbol = '\u00FB';
        /// <summary>
        /// Leaves the data unset; only the mixed flag is fixed here.
        /// </summary>
        public PdfCode128ABarcode()
        {
            // A constructor body runs after the base constructor, so this false replaces any value
            // the base constructor left in isMixedBarcode.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Hands the data string to the base constructor, then applies the same false flag as the
        /// parameterless constructor.
        /// </summary>
        public PdfCode128ABarcode(string data) : base(data)
        {
            // Set after base(data) has finished, so it holds even if the base constructor sets the
            // flag while processing the data.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Ordering matters: the base setup must come first, because every value written below
        /// would be replaced if base.Initialize ran afterwards.
        /// </summary>
        protected override void Initialize()
        {
            // Runs before the overrides so that startSymbol, allowedSymbols and the symbolTable
            // entries below sit on top of whatever the base prepares.
            base.Initialize();
            startSymbol = '\u00F9';
            // This list only decides which input characters are accepted. Every character in it
            // needs a matching symbolTable entry below, or the lookup for that character has
            // nothing to draw. It runs from char 0 through char 95, then the five special symbols
            // F0 to F4. The later entries FC, FB, F9 and FF are added to the store but are not
            // listed here.
            allowedSymbols = "" + (char)0 + (char)1 + (char)2 + (char)3 + (char)4 + (char)5 + (char)6 + (char)7 + (char)8 + (char)9 + (char)10 + (char)11 + (char)12 + (char)13 + (char)14 + (char)15 + (char)16 + (char)17 + (char)18 + (char)19 + (char)20 + (char)21 + (char)22 + (char)23 + (char)24 + (char)25 + (char)26 + (char)27 + (char)28 + (char)29 + (char)30 + (char)31 + (char)32 + (char)33 + (char)34 + (char)35 + (char)36 + (char)37 + (char)38 + (char)39 + (char)40 + (char)41 + (char)42 + (char)43 + (char)44 + (char)45 + (char)46 + (char)47 + (char)48 + (char)49 + (char)50 + (char)51 + (char)52 + (char)53 + (char)54 + (char)55 + (char)56 + (char)57 + (char)58 + (char)59 + (char)60 + (char)61 + (char)62 + (char)63 + (char)64 + (char)65 + (char)66 + (char)67 + (char)68 + (char)69 + (char)70 + (char)71 + (char)72 + (char)73 + (char)74 + (char)75 + (char)76 + (char)77 + (char)78 + (char)79 + (char)80 + (char)81 + (char)82 + (char)83 + (char)84 + (char)85 + (char)86 + (char)87 + (char)88 + (char)89 + (char)90 + (char)91 + (char)92 + (char)93 + (char)94 + (char)95 + '\u00F0' + '\u00F1' + '\u00F2' + '\u00F3' + '\u00F4'; ;
            symbolTable['\u0000'] = new NetStandard.BarcodeSymbol('\u0000', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            symbolTable['\u0001'] = new NetStandard.BarcodeSymbol('\u0001', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            symbolTable['\u0002'] = new NetStandard.BarcodeSymbol('\u0002', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            symbolTable['\u0003'] = new NetStandard.BarcodeSymbol('\u0003', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            symbolTable['\u0004'] = new NetStandard.BarcodeSymbol('\u0004', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            symbolTable['\u0005'] = new NetStandard.BarcodeSymbol('\u0005', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            symbolTable['\u0006'] = new NetStandard.BarcodeSymbol('\u0006', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            symbolTable['\u0007'] = new NetStandard.BarcodeSymbol('\u0007', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            symbolTable['\u0008'] = new NetStandard.BarcodeSymbol('\u0008', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            symbolTable['\u0009'] = new NetStandard.BarcodeSymbol('\u0009', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            symbolTable['\u000a'] = new NetStandard.BarcodeSymbol('\u000a', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            symbolTable['\u000b'] = new NetStandard.BarcodeSymbol('\u000b', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            symbolTable['\u000c'] = new NetStandard.BarcodeSymbol('\u000c', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            symbolTable['\r'] = new NetStandard.BarcodeSymbol('\r', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            symbolTable['\u000e'] = new NetStandard.BarcodeSymbol('\u000e', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            symbolTable['\u000f'] = new NetStandard.BarcodeSymbol('\u000f', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            symbolTable['\u0010'] = new NetStandard.BarcodeSymbol('\u0010', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            symbolTable['\u0011'] = new NetStandard.BarcodeSymbol('\u0011', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            symbolTable['\u0012'] = new NetStandard.BarcodeSymbol('\u0012', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            symbolTable['\u0013'] = new NetStandard.BarcodeSymbol('\u0013', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            symbolTable['\u0014'] = new NetStandard.BarcodeSymbol('\u0014', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            symbolTable['\u0015'] = new NetStandard.BarcodeSymbol('\u0015', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            symbolTable['\u0016'] = new NetStandard.BarcodeSymbol('\u0016', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            symbolTable['\u0017'] = new NetStandard.BarcodeSymbol('\u0017', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            symbolTable['\u0018'] = new NetStandard.BarcodeSymbol('\u0018', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            symbolTable['\u0019'] = new NetStandard.BarcodeSymbol('\u0019', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            symbolTable['\u001a'] = new NetStandard.BarcodeSymbol('\u001a', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            symbolTable['\u001b'] = new NetStandard.BarcodeSymbol('\u001b', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            symbolTable['\u001c'] = new NetStandard.BarcodeSymbol('\u001c', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            symbolTable['\u001d'] = new NetStandard.BarcodeSymbol('\u001d', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            symbolTable['\u001e'] = new NetStandard.BarcodeSymbol('\u001e', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            symbolTable['\u001f'] = new NetStandard.BarcodeSymbol('\u001f', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // Space through '_' take the values 0 to 63, that is, the char code minus 32. For
            // example, ' ' (32) gives 0, '0' (48) gives 16 and 'A' (65) gives 33. Together with
            // the control block above, chars 0 to 95 fill the values 0 to 95 with no gaps or
            // repeats.
            symbolTable[' '] = new NetStandard.BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            symbolTable['!'] = new NetStandard.BarcodeSymbol('!', 1, new byte[] {  2, 2, 2, 1, 2, 2 });
            symbolTable['\"'] = new NetStandard.BarcodeSymbol('\"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            symbolTable['#'] = new NetStandard.BarcodeSymbol('#', 3, new byte[] {  1, 2, 1, 2, 2, 3 });
            symbolTable['$'] = new NetStandard.BarcodeSymbol('$', 4, new byte[] {  1, 2, 1, 3, 2, 2 });
            symbolTable['%'] = new NetStandard.BarcodeSymbol('%', 5, new byte[] {  1, 3, 1, 2, 2, 2 });
            symbolTable['&'] = new NetStandard.BarcodeSymbol('&', 6, new byte[] {  1, 2, 2, 2, 1, 3 });
            symbolTable['\''] = new NetStandard.BarcodeSymbol('\'', 7, new byte[] {  1, 2, 2, 3, 1, 2 });
            symbolTable['('] = new NetStandard.BarcodeSymbol('(', 8, new byte[] {  1, 3, 2, 2, 1, 2 });
            symbolTable[')'] = new NetStandard.BarcodeSymbol(')', 9, new byte[] {  2, 2, 1, 2, 1, 3 });
            symbolTable['*'] = new NetStandard.BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            symbolTable['+'] = new NetStandard.BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            symbolTable[','] = new NetStandard.BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            symbolTable['-'] = new NetStandard.BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            symbolTable['.'] = new NetStandard.BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            symbolTable['/'] = new NetStandard.BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            symbolTable['0'] = new NetStandard.BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            symbolTable['1'] = new NetStandard.BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            symbolTable['2'] = new NetStandard.BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            symbolTable['3'] = new NetStandard.BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            symbolTable['4'] = new NetStandard.BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            symbolTable['5'] = new NetStandard.BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            symbolTable['6'] = new NetStandard.BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            symbolTable['7'] = new NetStandard.BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            symbolTable['8'] = new NetStandard.BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            symbolTable['9'] = new NetStandard.BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            symbolTable[':'] = new NetStandard.BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            symbolTable[';'] = new NetStandard.BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            symbolTable['<'] = new NetStandard.BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            symbolTable['='] = new NetStandard.BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            symbolTable['>'] = new NetStandard.BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            symbolTable['?'] = new NetStandard.BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            symbolTable['@'] = new NetStandard.BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            // Only uppercase letters have entries. Lowercase letters appear neither here nor in
            // allowedSymbols.
            symbolTable['A'] = new NetStandard.BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            symbolTable['B'] = new NetStandard.BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            symbolTable['C'] = new NetStandard.BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            symbolTable['D'] = new NetStandard.BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            symbolTable['E'] = new NetStandard.BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            symbolTable['F'] = new NetStandard.BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            symbolTable['G'] = new NetStandard.BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            symbolTable['H'] = new NetStandard.BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            symbolTable['I'] = new NetStandard.BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            symbolTable['J'] = new NetStandard.BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            symbolTable['K'] = new NetStandard.BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            symbolTable['L'] = new NetStandard.BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            symbolTable['M'] = new NetStandard.BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            symbolTable['N'] = new NetStandard.BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            symbolTable['O'] = new NetStandard.BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            symbolTable['P'] = new NetStandard.BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            symbolTable['Q'] = new NetStandard.BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            symbolTable['R'] = new NetStandard.BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            symbolTable['S'] = new NetStandard.BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            symbolTable['T'] = new NetStandard.BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            symbolTable['U'] = new NetStandard.BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            symbolTable['V'] = new NetStandard.BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            symbolTable['W'] = new NetStandard.BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            symbolTable['X'] = new NetStandard.BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            symbolTable['Y'] = new NetStandard.BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            symbolTable['Z'] = new NetStandard.BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            symbolTable['['] = new NetStandard.BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            symbolTable['\\'] = new NetStandard.BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            symbolTable[']'] = new NetStandard.BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            symbolTable['^'] = new NetStandard.BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            // '_' (95) is the last ordinary character: 95 - 32 = 63. It is also the last plain
            // char in allowedSymbols before the markers.
            symbolTable['_'] = new NetStandard.BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            // The five markers F0 to F4 are the special characters listed in allowedSymbols. Their
            // values are not in char order: F0 = 102, F1 = 97, F2 = 96, F3 = 101, F4 = 98.
            symbolTable['\u00F0'] = new NetStandard.BarcodeSymbol('\u00F0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            symbolTable['\u00F1'] = new NetStandard.BarcodeSymbol('\u00F1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            symbolTable['\u00F2'] = new NetStandard.BarcodeSymbol('\u00F2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            symbolTable['\u00F3'] = new NetStandard.BarcodeSymbol('\u00F3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            symbolTable['\u00F4'] = new NetStandard.BarcodeSymbol('\u00F4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            symbolTable['\u00FC'] = new NetStandard.BarcodeSymbol('\u00FC', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            symbolTable['\u00FB'] = new NetStandard.BarcodeSymbol('\u00FB', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            // This is the startSymbol assigned at the top of Initialize. Like FC, FB and FF, it
            // has a table entry but is not in allowedSymbols.
            symbolTable['\u00F9'] = new NetStandard.BarcodeSymbol('\u00F9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });
            // The only entry with a negative value (-1). It is also the only one with seven
            // widths, which sum to 2 + 3 + 3 + 1 + 1 + 1 + 2 = 13 instead of 11. It is not in
            // allowedSymbols.
            symbolTable['\u00FF'] = new NetStandard.BarcodeSymbol('\u00FF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Performs no translation. Marker characters such as ShiftSymbol must already be in the
        /// string the caller passes, and the same string comes back. For example, "AB" returns
        /// "AB", and an empty string returns empty.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // Returns the same reference it received, so a null input yields null here.
            return originalData;
        }
    }
}
