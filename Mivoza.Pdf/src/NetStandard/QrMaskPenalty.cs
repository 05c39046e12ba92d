/*
 * Computes the four QR mask penalty scores and the per-cell mask test. Each rule reads a
 * QrModuleMatrix as rows of sbyte module values. Rule 1 scores runs of five or more equal modules
 * in rows and columns, rule 2 scores uniform 2x2 blocks, rule 3 scores the 1011101 pattern with
 * four zeros on one side, and rule 4 scores how far the share of 1 modules is from half. All
 * members are static and keep no state.
 */
using System;




namespace Mivoza.Pdf.NetStandard
{
    internal sealed class QrMaskPenalty
    {
        /// <summary>
        /// The private constructor prevents instances; only the static members are used.
        /// </summary>
        private QrMaskPenalty()
        {
        }
        internal static int ApplyRule1(QrModuleMatrix symbol)
        {
            // Rows and columns are scored separately, so a module can add to runs in both
            // directions.
            return ApplyRule1InDirection(symbol, true) + ApplyRule1InDirection(symbol, false);
        }

        internal static int ApplyRule2(QrModuleMatrix symbol)
        {
            int num = 0;

            sbyte[][] matrix = symbol.GetModules();
            int columns = symbol.GetWidth();
            int rows = symbol.GetHeight();

            // Both loops stop one short of the edge so that row + 1 and col + 1 stay in range;
            // blocks overlap, so a uniform 3x3 area holds four blocks and scores 12.
            for (int row = 0; row < rows - 1; row++)
            {
                for (int col = 0; col < columns - 1; col++)
                {
                    int l = matrix[row][col];
                    if (l == matrix[row][col + 1] && l == matrix[row + 1][col] && l == matrix[row + 1][col + 1])
                    {
                        num += 3;
                    }
                }
            }

            return num;
        }

        internal static int ApplyRule3(QrModuleMatrix symbol)
        {
            int num = 0;
            sbyte[][] matrix = symbol.GetModules();
            int columns = symbol.GetWidth();
            int rows = symbol.GetHeight();

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    // The seven-module pattern needs four zeros after it (col + 10 in range) or
                    // before it (col - 4 not negative); with zeros on both sides it still adds 40
                    // once for that start cell.
                    if (col + 6 < columns && matrix[row][col] == 1 && matrix[row][col + 1] == 0 && matrix[row][col + 2] == 1 && matrix[row][col + 3] == 1 && matrix[row][col + 4] == 1 && matrix[row][col + 5] == 0 && matrix[row][col + 6] == 1 && ((col + 10 < columns && matrix[row][col + 7] == 0 && matrix[row][col + 8] == 0 && matrix[row][col + 9] == 0 && matrix[row][col + 10] == 0) || (col - 4 >= 0 && matrix[row][col - 1] == 0 && matrix[row][col - 2] == 0 && matrix[row][col - 3] == 0 && matrix[row][col - 4] == 0)))
                    {
                        num += 40;
                    }

                    // This is the same test run down column col from row, with the row bounds
                    // checked instead.
                    if (row + 6 < rows && matrix[row][col] == 1 && matrix[row + 1][col] == 0 && matrix[row + 2][col] == 1 && matrix[row + 3][col] == 1 && matrix[row + 4][col] == 1 && matrix[row + 5][col] == 0 && matrix[row + 6][col] == 1 && ((row + 10 < rows && matrix[row + 7][col] == 0 && matrix[row + 8][col] == 0 && matrix[row + 9][col] == 0 && matrix[row + 10][col] == 0) || (row - 4 >= 0 && matrix[row - 1][col] == 0 && matrix[row - 2][col] == 0 && matrix[row - 3][col] == 0 && matrix[row - 4][col] == 0)))
                    {
                        num += 40;
                    }
                }
            }

            return num;
        }

        internal static int ApplyRule4(QrModuleMatrix symbol)
        {
            int num = 0;
            sbyte[][] matrix = symbol.GetModules();
            int columns = symbol.GetWidth();
            int rows = symbol.GetHeight();

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    if (matrix[row][col] == 1)
                    {
                        ++num;
                    }
                }
            }

            int totalModules = rows * columns;
            // The cast truncates toward zero before Abs. With 441 modules and 260 ones, 58.96 - 50
            // gives 8, then 8 / 5 is 1, for a score of 10; 180 ones give -9.18, then 9, for 10.
            return Math.Abs((int)((double)num / (double)totalModules * 100D - 50D)) / 5 * 10;
        }

        /// <summary>
        /// Returns true when the mask condition for the pattern holds at this cell. A pattern
        /// rejected by QrMaskPatternCheck.DetachWindow, or any pattern outside 0..7, never holds.
        /// </summary>
        internal static bool IsMasked(int maskPattern, int column, int row)
        {
            if (!QrMaskPatternCheck.DetachWindow(maskPattern))
            {
                return false;
            }

            int num;

            switch (maskPattern)
            {
                case 0:
                    // Here & binds looser than +, so this is (row + column) & 1; the same grouping
                    // holds in cases 4, 6 and 7.
                    num = row + column & 1;
                    break;
                case 1:
                    num = row & 1;
                    break;
                case 2:
                    num = column % 3;
                    break;
                case 3:
                    num = (row + column) % 3;
                    break;
                case 4:
                    num = (row >> 1) + column / 3 & 1;
                    break;
                case 5:
                    int product5 = row * column;
                    // Without a final & 1, this is 0 only when the product is even and divisible
                    // by 3; for example, row 2 and column 3 give 6, so the cell is masked.
                    num = (product5 & 1) + product5 % 3;
                    break;
                case 6:
                    int product6 = row * column;
                    num = (product6 & 1) + product6 % 3 & 1;
                    break;
                case 7:
                    int product7 = row * column;
                    num = product7 % 3 + (row + column & 1) & 1;
                    break;
                default:
                    // Any other value gives 1, so the method returns false.
                    num = 1;
                    break;
            }

            return num == 0;
        }

        private static int ApplyRule1InDirection(QrModuleMatrix symbol, bool horizontal)
        {
            int num = 0;
            int num2 = 0;
            // The previous value starts at -1, which no module has, so the first module always
            // starts a new run of length 1.
            int num3 = -1;
            // When horizontal, the outer loop walks rows and the inner loop walks columns;
            // otherwise they swap, and array[j][i] reads down each column.
            int num4 = horizontal ? symbol.GetHeight() : symbol.GetWidth();
            int num5 = horizontal ? symbol.GetWidth() : symbol.GetHeight();
            sbyte[][] array = symbol.GetModules();

            for (int i = 0; i < num4; ++i)
            {
                for (int j = 0; j < num5; ++j)
                {
                    int num6 = horizontal ? array[i][j] : array[j][i];
                    if (num6 == num3)
                    {
                        ++num2;
                        if (num2 == 5)
                        {
                            // A run scores 3 when it reaches five and 1 more per further module,
                            // so a run of seven scores 5.
                            num += 3;
                        }
                        else if (num2 > 5)
                        {
                            ++num;
                        }
                    }
                    else
                    {
                        num2 = 1;
                        num3 = num6;
                    }
                }

                // The run length returns to 0 while the previous value is kept, so a first module
                // equal to the last line's end counts as 1, the same as a new run; runs never span
                // lines.
                num2 = 0;
            }

            return num;
        }
    }
}
