/*
 * Builds glyph outlines from Type 1 charstrings. GetGlyph fetches the charstring for a code from
 * the font program and runs ExecuteCharString over its bytes. It then scales the resulting path
 * from font units to a unit em. ExecuteCharString decodes numbers onto an operand stack and
 * dispatches operator bytes to Process handlers, which pop their arguments and add moves, lines
 * and Bézier curves to one shared GraphicPath. Subroutine calls and seac composites re-enter
 * ExecuteCharString with the same stacks and path, so state carries across them. Flex points are
 * collected over several callothersubr and moveto steps in instance fields, which GetGlyph resets
 * before each glyph.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Per-glyph interpreter state lives in fields rather than locals, so every handler reached
    /// during one GetGlyph run sees the same flex, seac and subroutine state.
    /// </summary>
    internal class Type1Interpreter
    {
        /// <summary>
        /// The buffers are allocated once per interpreter. flexPoints has exactly the seven slots
        /// that one flex sequence fills, and the transient array has 64 slots.
        /// </summary>
        internal Type1Interpreter(Type1FontProgram font)
        {
            this.font = font;

            scratchBuffer = new byte[32];

            transientArray = new double[64];

            flexPoints = new PdfPoint[7];

            activeSubroutines = new Dictionary<int, int>();
        }

        internal GlyphDefinition GetGlyph(int glyphCode)
        {
            GlyphDefinition glyph = new GlyphDefinition();

            // Only codes 0 to 255 are looked up. A larger code yields a glyph with no paths, and
            // so does a code whose charstring is null.
            if (glyphCode >= 256)
            {
                return glyph;
            }

            byte[] charString = font.GetCharString(glyphCode);

            if (charString != null)
            {
                // This clears what the previous glyph left behind: the subroutines on the call
                // chain, the seac nesting depth and any unfinished flex sequence.
                activeSubroutines.Clear();
                seacDepth = 0;
                flexActive = false;
                flexPointCount = 0;

                // The path starts with a moveto whose two coordinates keep the default value of
                // zero. The outline therefore begins at the origin until hsbw or sbw moves that
                // point through SetLastPoint.
                GraphicPathItem startItem = new GraphicPathItem();
                startItem.ItemCommand = (byte)GraphicPathItem.CmdMoveTo;
                startItem.Points = new double[2];

                GraphicPath path = new GraphicPath(startItem);

                // otherSubrResults is kept apart from operands. callothersubr pushes its results
                // there, and each pop operator moves one of them back onto the operand stack.
                OperandStack operands = new OperandStack();
                OperandStack otherSubrResults = new OperandStack();

                // Depth starts at 0, and the same dictionary is passed down, so nested callsubr
                // invocations all check one set of active subroutine indexes.
                ExecuteCharString(charString, 0, operands, otherSubrResults, path, activeSubroutines);

                // Charstring coordinates are in font units, and dividing by UnitsPerEm maps them
                // to a unit em. For example, with UnitsPerEm 1000 a point at (500, 700) becomes
                // (0.5, 0.7). The transform runs only after the whole charstring, including
                // subroutines and seac parts, has been decoded.
                PdfMatrix scale = new PdfMatrix(1.0d / font.UnitsPerEm, 0, 0, 1.0d / font.UnitsPerEm, 0, 0);

                path.Transform(scale);

                glyph.Paths.Add(path);
            }

            return glyph;
        }

        /// <summary>
        /// Decodes one charstring from left to right. Number bytes push values onto operands, and
        /// operator bytes call handlers that consume operands and extend path. A subroutine or seac
        /// component is decoded by a recursive call on the same stacks and path, so values one
        /// level leaves on the stack are visible to the other. Decoding stops at the end of the
        /// byte array, or earlier when a two-byte number is cut off.
        /// </summary>
        void ExecuteCharString(byte[] charString, int depth, OperandStack operands, OperandStack otherSubrResults, GraphicPath path, Dictionary<int, int> activeSubrs)
        {
            bool firstMove = true;

            int code = 0;
            double operand = 0;

            for (int i = 0; i < charString.Length; i++)
            {
                code = charString[i];

                // Single-byte integers are the byte minus 139, covering -107 to 107. For example,
                // 139 gives 0, 32 gives -107 and 246 gives 107.
                if (code >= 32 && code <= 246)
                {
                    operand = code - 139;
                    operands.Push(operand);
                }
                else if (code >= 247 && code <= 250)
                {
                    if (i + 1 < charString.Length)
                    {
                        int next = charString[i + 1];
                        // Two-byte positive integers are (b0 - 247) * 256 + b1 + 108, covering 108
                        // to 1131. For example, 247 0 gives 108, and 250 255 gives 3 * 256 + 255 +
                        // 108 = 1131. i++ consumes the second byte.
                        operand = ((code - 247) * 256) + next + 108;
                        operands.Push(operand);
                        i++;
                        continue;
                    }
                    else
                    {
                        // When the second byte is missing, the pending operands are discarded and
                        // this charstring ends. A caller one level up continues with its own
                        // bytes.
                        operands.Clear();
                        return;
                    }
                }
                else if (code >= 251 && code <= 254)
                {
                    if (i + 1 < charString.Length)
                    {
                        int next = charString[i + 1];
                        // Two-byte negative integers mirror the positive form: 251 0 gives -108,
                        // and 254 255 gives -1131.
                        operand = -((code - 251) * 256) - next - 108;
                        operands.Push(operand);
                        i++;
                        continue;
                    }
                    else
                    {
                        operands.Clear();
                        return;
                    }
                }
                else
                {
                    // Operator bytes. Codes with an empty case, and codes not listed at all, leave
                    // the operand stack untouched.
                    switch (code)
                    {
                        case 2:
                            {
                                continue;
                            }
                        case 15:
                            {
                                continue;
                            }
                        case 16:
                            {
                                continue;
                            }
                        case 17:
                            {
                                continue;
                            }
                        case 19:
                            {
                                continue;
                            }
                        case 20:
                            {
                                continue;
                            }
                        case 23:
                            {
                                continue;
                            }
                        case 24:
                            {
                                continue;
                            }
                        case 25:
                            {
                                continue;
                            }
                        case 26:
                            {
                                continue;
                            }
                        case 27:
                            {
                                continue;
                            }
                        case 29:
                            {
                                continue;
                            }
                        case 255:
                            {
                                // In the five-byte integer, the next four bytes form a big-endian
                                // 32-bit value. The shifts are done in int, so the top bit carries
                                // the sign: FF FF FF FF gives -1, and 00 00 01 00 gives 256.
                                if (i + 4 < charString.Length)
                                {
                                    operand = (charString[i + 1] << 24) + (charString[i + 2] << 16) + (charString[i + 3] << 8) + charString[i + 4];
                                }
                                else
                                {
                                    // If fewer than four bytes follow, the operands are cleared.
                                    // Decoding then resumes at the very next byte, which is read
                                    // as a number or operator of its own.
                                    operands.Clear();
                                    continue;
                                }
                                operands.Push(operand);
                                i += 4;
                                continue;
                            }
                        case 28:
                            {
                                if (i + 2 < charString.Length)
                                {
                                    // Two big-endian bytes are cast to short, so the value is
                                    // sign-extended. For example, FF 38 gives -200, and 00 64
                                    // gives 100.
                                    operand = (short)((charString[i + 1] << 8) + charString[i + 2]);
                                    operands.Push(operand);
                                    i += 2;
                                    continue;
                                }
                                else
                                {
                                    operands.Clear();
                                    continue;
                                }
                            }
                        case 1:
                            {
                                ProcessHStem(operands);
                                continue;
                            }
                        case 3:
                            {
                                ProcessVStem(operands);
                                continue;
                            }
                        case 4:
                            {
                                ProcessVMoveTo(operands, path, ref firstMove);
                                continue;
                            }
                        case 5:
                            {
                                ProcessRLineTo(operands, path);
                                continue;
                            }
                        case 6:
                            {
                                ProcessHLineTo(operands, path);
                                continue;
                            }
                        case 7:
                            {
                                ProcessVLineTo(operands, path);
                                continue;
                            }
                        case 8:
                            {
                                ProcessRRCurveTo(operands, path);
                                continue;
                            }
                        case 9:
                            {
                                ProcessClosePath(operands, path);
                                continue;
                            }
                        case 10:
                            {
                                // For callsubr, the subroutine index is the top operand, and the
                                // subroutine runs recursively on the same stacks and path.
                                ProcessCallSubr(depth, operands, otherSubrResults, path, activeSubrs);
                                continue;
                            }
                        case 11:
                            {
                                // return has nothing to do here. A subroutine ends when its
                                // ExecuteCharString call reaches the end of its bytes and returns.
                                ProcessReturn();
                                continue;
                            }
                        case 12:
                            {
                                // For the escape operator, the following byte selects the two-byte
                                // operator. The i++ below consumes it whether or not it matched a
                                // case, so unmatched escapes are skipped without touching the
                                // stack. A trailing 12 with no byte after it clears the operands.
                                if (i + 1 < charString.Length)
                                {
                                    switch (charString[i + 1])
                                    {
                                        case 1:
                                            {
                                                ProcessVStem3(operands);
                                                break;
                                            }
                                        case 2:
                                            {
                                                ProcessHStem3(operands);
                                                break;
                                            }
                                        case 6:
                                            {
                                                ProcessSeac(operands, otherSubrResults, path, activeSubrs);
                                                break;
                                            }
                                        case 7:
                                            {
                                                ProcessSbw(operands, path);
                                                break;
                                            }
                                        case 12:
                                            {
                                                ProcessDiv(operands);
                                                break;
                                            }
                                        case 16:
                                            {
                                                ProcessCallOtherSubr(operands, otherSubrResults, path);
                                                break;
                                            }
                                        case 17:
                                            {
                                                ProcessPop(operands, otherSubrResults);
                                                break;
                                            }
                                        case 33:
                                            {
                                                ProcessSetCurrentPoint(operands, path);
                                                break;
                                            }
                                    }
                                    i++;
                                }
                                else
                                {
                                    operands.Clear();
                                }
                                continue;
                            }
                        case 13:
                            {
                                ProcessHsbw(operands, path);
                                continue;
                            }
                        case 14:
                            {
                                ProcessEndChar(operands, path);
                                continue;
                            }
                        // Code 18 is handled exactly like code 1, as a horizontal stem.
                        case 18:
                            {
                                ProcessHStem(operands);
                                continue;
                            }
                        case 21:
                            {
                                ProcessRMoveTo(operands, path, ref firstMove);
                                continue;
                            }
                        case 22:
                            {
                                ProcessHMoveTo(operands, path, ref firstMove);
                                continue;
                            }
                        case 30:
                            {
                                ProcessVHCurveTo(operands, path);
                                continue;
                            }
                        case 31:
                            {
                                ProcessHVCurveTo(operands, path);
                                continue;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Stem hints do not change the outline. Both arguments are popped and discarded, and the
        /// stack is cleared so no leftover value reaches the next operator.
        /// </summary>
        void ProcessHStem(OperandStack operands)
        {
            double dy = operands.Pop();
            double y = operands.Pop();
            operands.Clear();
        }

        /// <summary>
        /// Three stems give six arguments, which are popped from the top down and discarded like a
        /// single stem.
        /// </summary>
        void ProcessHStem3(OperandStack operands)
        {
            double dy2 = operands.Pop();
            double y2 = operands.Pop();
            double dy1 = operands.Pop();
            double y1 = operands.Pop();
            double dy0 = operands.Pop();
            double y0 = operands.Pop();
            operands.Clear();
        }

        void ProcessVStem(OperandStack operands)
        {
            double dx = operands.Pop();
            double x = operands.Pop();
            operands.Clear();
        }

        void ProcessVStem3(OperandStack operands)
        {
            double dx2 = operands.Pop();
            double x2 = operands.Pop();
            double dx1 = operands.Pop();
            double x1 = operands.Pop();
            double dx0 = operands.Pop();
            double x0 = operands.Pop();
            operands.Clear();
        }

        int ProcessHintMask(OperandStack operands, ref int hintCount, ref bool firstMove)
        {
            int maskByteCount = 0;

            if (operands.Count > 0)
            {
                ProcessVStem(operands);
            }

            if (hintCount > 0)
            {
                maskByteCount = ((hintCount - 1) / 8) + 1;
            }

            operands.Clear();
            return maskByteCount;
        }

        int ProcessCounterMask(OperandStack operands, ref int hintCount, ref bool firstMove)
        {
            int maskByteCount = 0;

            if (operands.Count > 0)
            {
                ProcessVStem(operands);
            }

            if (hintCount > 0)
            {
                maskByteCount = ((hintCount - 1) / 8) + 1;
            }

            operands.Clear();
            return maskByteCount;
        }

        /// <summary>
        /// y is popped first, so x must be pushed first. In a flex sequence these two values arrive
        /// from two pop operators after callothersubr 0. Both are discarded, and the path is not
        /// changed.
        /// </summary>
        void ProcessSetCurrentPoint(OperandStack operands, GraphicPath path)
        {
            double y = operands.Pop();
            double x = operands.Pop();
            operands.Clear();
        }

        /// <summary>
        /// hsbw pushes the side bearing and then the width, so the width is on top. Only the side
        /// bearing affects the outline: SetLastPoint moves the path's initial point to (sbx, 0).
        /// </summary>
        void ProcessHsbw(OperandStack operands, GraphicPath path)
        {
            double width = operands.Pop();
            double sideBearingX = operands.Pop();
            path.SetLastPoint(sideBearingX, 0);
            operands.Clear();
        }

        /// <summary>
        /// sbw pushes sbx, sby, wx and wy. They are popped in reverse, the start point becomes
        /// (sbx, sby), and both width components are dropped.
        /// </summary>
        void ProcessSbw(OperandStack operands, GraphicPath path)
        {
            double widthY = operands.Pop();
            double widthX = operands.Pop();
            double sideBearingY = operands.Pop();
            double sideBearingX = operands.Pop();
            path.SetLastPoint(sideBearingX, sideBearingY);
            operands.Clear();
        }

        /// <summary>
        /// While a flex sequence is active, rmoveto records its (dx, dy) in flexPoints at index
        /// flexPointCount instead of moving the pen. The index only advances when callothersubr 2
        /// follows. Outside flex, or once the index reaches 7, this is an ordinary relative move.
        /// </summary>
        void ProcessRMoveTo(OperandStack operands, GraphicPath path, ref bool firstMove)
        {
            double dy = operands.Pop();
            double dx = operands.Pop();

            if (flexActive && flexPointCount >= 0)
            {
                if (flexPointCount < 7)
                {
                    // Recording overwrites the slot, so two movetos without a callothersubr 2
                    // between them keep only the later point.
                    flexPoints[flexPointCount] = new PdfPoint();
                    flexPoints[flexPointCount].X = dx;
                    flexPoints[flexPointCount].Y = dy;
                    operands.Clear();
                    return;
                }
            }

            path.RelativeMoveTo(dx, dy);
            operands.Clear();
        }

        /// <summary>
        /// hmoveto follows the same flex rule as rmoveto and records a point whose y is 0. vmoveto
        /// below does the same with x set to 0.
        /// </summary>
        void ProcessHMoveTo(OperandStack operands, GraphicPath path, ref bool firstMove)
        {
            double dx = operands.Pop();

            if (flexActive)
            {
                if (flexPointCount >= 0 && flexPointCount < 7)
                {
                    flexPoints[flexPointCount] = new PdfPoint();
                    flexPoints[flexPointCount].X = (float)dx;
                    flexPoints[flexPointCount].Y = 0;
                    operands.Clear();
                    return;
                }
            }

            path.RelativeMoveTo(dx, 0);
            operands.Clear();
        }

        void ProcessVMoveTo(OperandStack operands, GraphicPath path, ref bool firstMove)
        {
            double dy = operands.Pop();

            if (flexActive)
            {
                if (flexPointCount >= 0 && flexPointCount < 7)
                {
                    flexPoints[flexPointCount] = new PdfPoint();
                    flexPoints[flexPointCount].X = 0;
                    flexPoints[flexPointCount].Y = dy;
                    operands.Clear();
                    return;
                }
            }

            path.RelativeMoveTo(0, dy);
            operands.Clear();
        }

        /// <summary>
        /// Line and curve arguments are deltas. They are popped in reverse of push order and handed
        /// to the path in push order.
        /// </summary>
        void ProcessRLineTo(OperandStack operands, GraphicPath path)
        {
            double dy = operands.Pop();
            double dx = operands.Pop();
            path.RelativeLineTo(dx, dy);
            operands.Clear();
        }

        void ProcessHLineTo(OperandStack operands, GraphicPath path)
        {
            double dx = operands.Pop();
            path.RelativeLineTo(dx, 0);
            operands.Clear();
        }

        void ProcessVLineTo(OperandStack operands, GraphicPath path)
        {
            double dy = operands.Pop();
            path.RelativeLineTo(0, dy);
        }

        /// <summary>
        /// rrcurveto pushes dx1, dy1, dx2, dy2, dx3 and dy3. They are popped last first and passed
        /// to RelativeCurveTo in their pushed order.
        /// </summary>
        void ProcessRRCurveTo(OperandStack operands, GraphicPath path)
        {
            double dy3 = operands.Pop();
            double dx3 = operands.Pop();
            double dy2 = operands.Pop();
            double dx2 = operands.Pop();
            double dy1 = operands.Pop();
            double dx1 = operands.Pop();
            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            operands.Clear();
        }

        /// <summary>
        /// These Type 2 style handlers read operands from the bottom of the stack with
        /// PopBottom rather than popping from the top. The dispatcher never calls them.
        /// </summary>
        void ProcessRCurveLine(OperandStack operands, GraphicPath path)
        {
            double dx, dy;

            while (operands.Count >= 8)
            {
                double dx1 = operands.PopBottom();
                double dy1 = operands.PopBottom();
                double dx2 = operands.PopBottom();
                double dy2 = operands.PopBottom();
                double dx3 = operands.PopBottom();
                double dy3 = operands.PopBottom();
                path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            }

            dx = operands.PopBottom();
            dy = operands.PopBottom();
            path.RelativeLineTo(dx, dy);
            operands.Clear();
        }

        void ProcessRLineCurve(OperandStack operands, GraphicPath path)
        {
            double dx1, dy1, dx2, dy2, dx3, dy3;

            while (operands.Count >= 8)
            {
                double dx = operands.PopBottom();
                double dy = operands.PopBottom();
                path.RelativeLineTo(dx, dy);
            }

            dx1 = operands.PopBottom();
            dy1 = operands.PopBottom();
            dx2 = operands.PopBottom();
            dy2 = operands.PopBottom();
            dx3 = operands.PopBottom();
            dy3 = operands.PopBottom();
            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            operands.Clear();
        }

        void ProcessVVCurveTo(OperandStack operands, GraphicPath path)
        {
            double dx1 = 0;

            if (operands.Count % 2 == 1)
            {
                dx1 = operands.PopBottom();
            }

            while (operands.Count >= 4)
            {
                double dya = operands.PopBottom();
                double dxb = operands.PopBottom();
                double dyb = operands.PopBottom();
                double dyc = operands.PopBottom();
                path.RelativeCurveTo(dx1, dya, dxb, dyb, 0, dyc);
                dx1 = 0;
            }

            operands.Clear();
        }

        void ProcessHHCurveTo(OperandStack operands, GraphicPath path)
        {
            double dy1 = 0;

            if (operands.Count % 2 == 1)
            {
                dy1 = operands.PopBottom();
            }

            while (operands.Count >= 4)
            {
                double dxa = operands.PopBottom();
                double dxb = operands.PopBottom();
                double dyb = operands.PopBottom();
                double dxc = operands.PopBottom();
                path.RelativeCurveTo(dxa, dy1, dxb, dyb, dxc, 0);
                dy1 = 0;
            }

            operands.Clear();
        }

        /// <summary>
        /// vhcurveto pushes dy1, dx2, dy2 and dx3. The curve leaves vertically and arrives
        /// horizontally, so the first delta's x and the last delta's y are passed as 0.
        /// </summary>
        void ProcessVHCurveTo(OperandStack operands, GraphicPath path)
        {
            double dx3 = operands.Pop();
            double dy2 = operands.Pop();
            double dx2 = operands.Pop();
            double dy1 = operands.Pop();
            path.RelativeCurveTo(0, dy1, dx2, dy2, dx3, 0);
            operands.Clear();
        }

        /// <summary>
        /// hvcurveto is the mirror image: it pushes dx1, dx2, dy2 and dy3, so the first delta's y
        /// and the last delta's x are 0.
        /// </summary>
        void ProcessHVCurveTo(OperandStack operands, GraphicPath path)
        {
            double dy3 = operands.Pop();
            double dy2 = operands.Pop();
            double dx2 = operands.Pop();
            double dx1 = operands.Pop();
            path.RelativeCurveTo(dx1, 0, dx2, dy2, 0, dy3);
            operands.Clear();
        }

        void ProcessFlex(OperandStack operands, GraphicPath path)
        {
            double dx1 = operands.PopBottom();
            double dy1 = operands.PopBottom();
            double dx2 = operands.PopBottom();
            double dy2 = operands.PopBottom();
            double dx3 = operands.PopBottom();
            double dy3 = operands.PopBottom();
            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);

            dx1 = operands.PopBottom();
            dy1 = operands.PopBottom();
            dx2 = operands.PopBottom();
            dy2 = operands.PopBottom();
            dx3 = operands.PopBottom();
            dy3 = operands.PopBottom();
            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            operands.Clear();
        }

        void ProcessHFlex(OperandStack operands, GraphicPath path)
        {
            double dx1 = operands.PopBottom();
            double dx2 = operands.PopBottom();
            double dy2 = operands.PopBottom();
            double dx3 = operands.PopBottom();
            double dx4 = operands.PopBottom();
            double dx5 = operands.PopBottom();
            double dx6 = operands.PopBottom();
            path.RelativeCurveTo(dx1, 0, dx2, dy2, dx3, 0);
            path.RelativeCurveTo(dx4, 0, dx5, 0, dx6, 0);
            operands.Clear();
        }

        void ProcessFlex1(OperandStack operands, GraphicPath path)
        {
            double dx1 = operands.PopBottom();
            double dy1 = operands.PopBottom();
            double dx2 = operands.PopBottom();
            double dy2 = operands.PopBottom();
            double dx3 = operands.PopBottom();
            double dy3 = operands.PopBottom();
            double dx4 = operands.PopBottom();
            double dy4 = operands.PopBottom();
            double dx5 = operands.PopBottom();
            double dy5 = operands.PopBottom();
            double sumX = dx1 + dx2 + dx3 + dx4 + dx5;
            double sumY = dy1 + dy2 + dy3 + dy4 + dy5;
            double d6 = operands.PopBottom();
            double dx6 = 0;
            double dy6 = 0;

            if (Math.Abs(sumX) > Math.Abs(sumY))
            {
                dx6 = d6;
            }
            else
            {
                dy6 = d6;
            }

            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            path.RelativeCurveTo(dx4, dy4, dx5, dy5, dx6, dy6);
            operands.Clear();
        }

        void ProcessHFlex1(OperandStack operands, GraphicPath path)
        {
            double dx1 = operands.PopBottom();
            double dy1 = operands.PopBottom();
            double dx2 = operands.PopBottom();
            double dy2 = operands.PopBottom();
            double dx3 = operands.PopBottom();
            double dx4 = operands.PopBottom();
            double dx5 = operands.PopBottom();
            double dy5 = operands.PopBottom();
            double dx6 = operands.PopBottom();
            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, 0);
            path.RelativeCurveTo(dx4, 0, dx5, dy5, dx6, 0);
            operands.Clear();
        }

        /// <summary>
        /// closepath closes the current subpath and leaves the operand stack as it is.
        /// </summary>
        void ProcessClosePath(OperandStack operands, GraphicPath path)
        {
            path.ClosePath();
        }

        /// <summary>
        /// endchar closes the path in the same way as closepath.
        /// </summary>
        void ProcessEndChar(OperandStack operands, GraphicPath path)
        {
            path.ClosePath();
        }

        /// <summary>
        /// seac draws an accented character from two other charstrings of the same font. The base
        /// is decoded first. Then the pen is placed with an absolute MoveTo at (accentX, accentY),
        /// and the accent is decoded. Both parts run at depth 0 and share the stacks, the path and
        /// the active-subroutine set.
        /// </summary>
        void ProcessSeac(OperandStack operands, OperandStack otherSubrResults, GraphicPath path, Dictionary<int, int> activeSubrs)
        {
            // seacDepth limits composites that refer to further composites: at the eighth nested
            // level the call returns without drawing. GetGlyph resets the counter for each glyph.
            seacDepth++;

            if (seacDepth >= 8)
            {
                return;
            }

            byte[] accentCharString, baseCharString;
            double accentX, accentY;
            ReadSeacArguments(operands, out accentCharString, out baseCharString, out accentX, out accentY);

            // If either code has no charstring, nothing is drawn for the composite.
            if ((accentCharString != null) && (baseCharString != null))
            {
                ExecuteCharString(baseCharString, 0, operands, otherSubrResults, path, activeSubrs);
                path.MoveTo(accentX, accentY);
                ExecuteCharString(accentCharString, 0, operands, otherSubrResults, path, activeSubrs);
            }

            seacDepth--;
        }

        /// <summary>
        /// Arguments are read from the bottom of the stack, and anything below the last four values
        /// is dropped. With [10, 150, 200, 65, 97], the 10 is discarded, accentX is 150, accentY is
        /// 200, baseCode is 65 and accentCode is 97. With fewer than four operands, both
        /// charstrings stay null.
        /// </summary>
        void ReadSeacArguments(OperandStack operands, out byte[] accentCharString, out byte[] baseCharString, out double accentX, out double accentY)
        {
            int accentCode = 0;
            int baseCode = 0;
            accentX = accentY = 0;
            accentCharString = baseCharString = null;

            if (operands.Count >= 4)
            {
                while (operands.Count >= 5)
                {
                    double skipped = operands.PopBottom();
                }

                accentX = operands.PopBottom();
                accentY = operands.PopBottom();
                baseCode = (int)operands.PopBottom();
                accentCode = (int)operands.PopBottom();
                // The codes, truncated to int, are turned into charstrings by font.ClearToolbox.
                baseCharString = font.ClearToolbox(baseCode);
                accentCharString = font.ClearToolbox(accentCode);
            }
        }

        void ProcessReturn()
        {
        }

        /// <summary>
        /// activeSubrs holds the indexes of subroutines currently executing on this call chain. A
        /// call to one of them is ignored, such as a subroutine that calls itself directly or
        /// through another one, and this bounds recursion. The index is removed after the call
        /// returns, so the same subroutine can be called again later in sequence.
        /// </summary>
        void ProcessCallSubr(int depth, OperandStack operands, OperandStack otherSubrResults, GraphicPath path, Dictionary<int, int> activeSubrs)
        {
            int index = (int)operands.Pop();

            if (activeSubrs.ContainsKey(index))
            {
                return;
            }

            activeSubrs[index] = index;

            // A null result from GetSubroutine runs nothing and leaves the operands as they are.
            byte[] subroutine = font.GetSubroutine(index);

            if (subroutine != null)
            {
                ExecuteCharString(subroutine, depth, operands, otherSubrResults, path, activeSubrs);
            }

            bool removed = activeSubrs.Remove(index);
        }

        /// <summary>
        /// The othersubr number is popped first, then the argument count. Each case consumes only
        /// the arguments it uses, and an unmatched number returns with its arguments still on the
        /// stack.
        /// </summary>
        void ProcessCallOtherSubr(OperandStack operands, OperandStack otherSubrResults, GraphicPath path)
        {
            int otherSubrNumber = (int)operands.Pop();
            double argumentCount = operands.Pop();

            switch (otherSubrNumber)
            {
                default:
                    {
                        return;
                    }
                // Case 0 ends a flex. It pops the end point, with y on top, and then the flex
                // height. The height is not used: the two Bézier curves come from the seven points
                // recorded by the moveto handlers.
                case 0:
                    {
                        int endY = (int)operands.Pop();
                        int endX = (int)operands.Pop();
                        double flexHeight = operands.Pop();

                        // Point 0 is folded into the first control point rather than drawn. With
                        // p0 = (30, 0) and p1 = (10, 5), the first delta is (40, 5). Points 2 and
                        // 3 complete the first curve, and points 4 to 6 give the second.
                        if (flexPointCount == 7)
                        {
                            double referenceX = flexPoints[0].X;
                            double referenceY = flexPoints[0].Y;
                            double dx1 = referenceX + flexPoints[1].X;
                            double dy1 = referenceY + flexPoints[1].Y;
                            double dx2 = flexPoints[2].X;
                            double dy2 = flexPoints[2].Y;
                            double dx3 = flexPoints[3].X;
                            double dy3 = flexPoints[3].Y;
                            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
                            dx1 = flexPoints[4].X;
                            dy1 = flexPoints[4].Y;
                            dx2 = flexPoints[5].X;
                            dy2 = flexPoints[5].Y;
                            dx3 = flexPoints[6].X;
                            dy3 = flexPoints[6].Y;
                            path.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
                        }

                        // The flex state is reset even when fewer than seven points were recorded,
                        // and in that case nothing is drawn.
                        flexActive = false;
                        flexPointCount = 0;
                        // endY is pushed before endX, so the first pop returns endX and the second
                        // returns endY. A following setcurrentpoint then pops them as y and x.
                        otherSubrResults.Push(endY);
                        otherSubrResults.Push(endX);
                        return;
                    }
                // Case 1 starts a flex: from now on, the moveto handlers record points instead of
                // moving.
                case 1:
                    {
                        flexActive = true;
                        flexPointCount = 0;
                        return;
                    }
                // Case 2 moves to the next flexPoints slot after each recorded point.
                case 2:
                    {
                        flexPointCount++;
                        return;
                    }
                // Case 3 pushes 3 as the result, and the next pop operator moves it to the operand
                // stack.
                case 3:
                    {
                        otherSubrResults.Push(3);
                        return;
                    }
            }
        }

        /// <summary>
        /// Moves the most recent othersubr result to the operand stack. When none remain, it pushes
        /// 0, so the operand count still grows by one.
        /// </summary>
        void ProcessPop(OperandStack operands, OperandStack otherSubrResults)
        {
            if (otherSubrResults.Count > 0)
            {
                double value = otherSubrResults.Pop();
                operands.Push(value);
                return;
            }

            operands.Push(0);
        }

        void ProcessAnd(OperandStack operands)
        {
            double first = operands.Pop();

            if (operands.Pop() != 0)
            {
                if (first != 0)
                {
                    operands.Push(1);
                    return;
                }
            }

            operands.Push(0);
        }

        void ProcessOr(OperandStack operands)
        {
            double first = operands.Pop();

            if (operands.Pop() != 0 || first != 0)
            {
                operands.Push(1);
                return;
            }

            operands.Push(0);
        }

        void ProcessNot(OperandStack operands)
        {
            if (operands.Pop() != 0)
            {
                operands.Push(0);
                return;
            }

            operands.Push(1);
        }

        void ProcessEq(OperandStack operands)
        {
            double first = operands.Pop();

            if (operands.Pop() == first)
            {
                operands.Push(1);
                return;
            }

            operands.Push(0);
        }

        void ProcessIfElse(OperandStack operands)
        {
            double value2 = operands.Pop();
            double value1 = operands.Pop();
            double result2 = operands.Pop();
            double result1 = operands.Pop();

            if (value1 <= value2)
            {
                operands.Push(result1);
                return;
            }

            operands.Push(result2);
        }

        void ProcessPut(OperandStack operands)
        {
            int index = (int)operands.Pop();
            double value = operands.Pop();

            if (index >= 0)
            {
                if (index < transientArray.Length)
                {
                    transientArray[index] = value;
                }
            }
        }

        void ProcessGet(OperandStack operands)
        {
            int index = (int)operands.Pop();

            if (index >= 0)
            {
                if (index < transientArray.Length)
                {
                    operands.Push(transientArray[index]);
                }
            }
        }

        void ProcessAbs(OperandStack operands)
        {
            double value = operands.Pop();
            operands.Push(Math.Abs(value));
        }

        void ProcessAdd(OperandStack operands)
        {
            double second = operands.Pop();
            double first = operands.Pop();
            operands.Push(first + second);
        }

        void ProcessSub(OperandStack operands)
        {
            double second = operands.Pop();
            double first = operands.Pop();
            operands.Push(first - second);
        }

        /// <summary>
        /// div pushes the dividend first, so the divisor is on top: 7 2 div gives 3.5. A zero
        /// divisor gives 0 instead of an infinity or NaN.
        /// </summary>
        void ProcessDiv(OperandStack operands)
        {
            double divisor = operands.Pop();
            double dividend = operands.Pop();

            if (divisor == 0)
            {
                operands.Push(0);
                return;
            }

            operands.Push(dividend / divisor);
        }

        void ProcessNeg(OperandStack operands)
        {
            double value = operands.Pop();
            operands.Push(-value);
        }

        void ProcessRandom(OperandStack operands)
        {
            double value = (float)new Random().NextDouble();

            if (value == 0)
            {
                value = 1;
            }

            operands.Push(value);
        }

        void ProcessMul(OperandStack operands)
        {
            double second = operands.Pop();
            double first = operands.Pop();
            operands.Push(first * second);
        }

        void ProcessSqrt(OperandStack operands)
        {
            double value = operands.Pop();

            if (value < 0)
            {
                value = 0;
            }

            operands.Push((float)Math.Sqrt(value));
        }

        void ProcessDrop(OperandStack operands)
        {
            double value = operands.Pop();
        }

        void ProcessExch(OperandStack operands)
        {
            double top = operands.Pop();
            double below = operands.Pop();
            operands.Push(top);
            operands.Push(below);
        }

        void ProcessIndex(OperandStack operands)
        {
            int index = (int)operands.Pop();

            if (index < 0 || index >= operands.Count)
            {
                index = 0;
            }

            operands.Push(operands[operands.Count - index - 1]);
        }

        void ProcessRoll(OperandStack operands)
        {
            int shift = (int)operands.Pop();
            int count = (int)operands.Pop();

            if (count > 0)
            {
                operands.Roll(count, shift);
            }
        }

        void ProcessDup(OperandStack operands)
        {
            operands.Push(operands.Peek());
        }

        /// <summary>
        /// These are the subroutine indexes on the current call chain. Key and value are both the
        /// index, and only the keys are checked.
        /// </summary>
        Dictionary<int, int> activeSubroutines;

        /// <summary>
        /// Nesting level of seac composites within the current glyph.
        /// </summary>
        int seacDepth;

        byte[] scratchBuffer;

        /// <summary>
        /// Supplies the charstrings, the subroutines, the seac components and the units-per-em
        /// scale.
        /// </summary>
        Type1FontProgram font;

        double[] transientArray;

        /// <summary>
        /// Set by callothersubr 1 and cleared by callothersubr 0. While set, the moveto operators
        /// record flex points.
        /// </summary>
        bool flexActive;

        /// <summary>
        /// The seven relative points of one flex sequence, indexed by flexPointCount.
        /// </summary>
        PdfPoint[] flexPoints;

        /// <summary>
        /// Counts the flex points completed. callothersubr 2 increments it, and the curves are
        /// drawn only when it equals 7.
        /// </summary>
        int flexPointCount;
    }
}
