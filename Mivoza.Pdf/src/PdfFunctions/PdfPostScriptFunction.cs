/*
 * Evaluates PDF FunctionType 4 calculator functions, whose body is a small PostScript program
 * stored in the function's stream. ParseProgram runs the stream through PdfLexer once and builds a
 * cached tree of Operation entries, where each braced group becomes a nested Block list ending in
 * a return operator. Calculate clips the inputs to Domain and pushes them on a fresh OperandStack.
 * It then walks the tree with Execute, pops the outputs and clips them to Range. The stack holds
 * numbers and booleans side by side as doubles with a kind tag, and pops on an empty stack yield 0
 * or false instead of failing.
 */
namespace Mivoza.Pdf.PdfFunctions {
     using System;
     using System.Collections.Generic;
     using System.ComponentModel;
     using Mivoza.Pdf.Core;
     using Mivoza.Pdf.Core.Cos;
     using Mivoza.Pdf.NetStandard;
     public class PdfPostScriptFunction : PdfFunction {
         /// <summary>
         /// Parsed form of the stream, null until ParseProgram first runs; after that every
         /// Calculate call on this instance reuses it.
         /// </summary>
         private List<Operation> program;
         /// <summary>
         /// Operator entries store their position in this array as Value, and Execute and Describe
         /// map that position back to the name, so the order here is the encoding shared by parsing
         /// and execution; the parser appends "return" whenever a group closes.
         /// </summary>
         internal static string[] operatorNames = new string[] { "abs", "add", "and", "atan", "bitshift",
            "ceiling", "copy", "cos", "cvi", "cvr",
            "div", "dup", "eq", "exch", "exp",
            "false", "floor", "ge", "gt", "idiv",
            "index", "le", "ln", "log", "lt", "mod",
            "mul", "ne", "neg", "not", "or",
            "pop", "roll", "round", "sin", "sqrt",
            "sub", "true", "truncate", "xor",
            "if", "ifelse", "return"};
         /// <summary>
         /// Used for functions read from a document: the dictionary must be a PdfCosStream, since
         /// ParseProgram casts it, and the program is parsed at once.
         /// </summary>
         internal PdfPostScriptFunction(PdfCosDictionary functionDictionary)
            : base(functionDictionary) {
            ParseProgram();
         }
         /// <summary>
         /// Starts with an empty stream; the program stays unparsed until Calculate calls
         /// ParseProgram.
         /// </summary>
         public PdfPostScriptFunction()
            : base(new PdfCosStream()) {
            FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(4d);
         }
         /// <summary>
         /// Stores the given bytes as the stream; as with the parameterless constructor, parsing
         /// waits for the first Calculate.
         /// </summary>
         public PdfPostScriptFunction(byte[] postScript)
            : this() {
            PostScript = postScript;
            FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(4d);
         }
         /// <summary>
         /// Raw stream bytes holding the PostScript text; both accessors require FunctionDictionary
         /// to be a PdfCosStream.
         /// </summary>
         public byte[] PostScript {
            get { return ((PdfCosStream)FunctionDictionary).Stream; }
            set {
               if (value == null) {
                  throw new ArgumentNullException("Stream", "Stream cannot be null.");
               }
               ((PdfCosStream)FunctionDictionary).Stream = value;
            }
         }
         /// <summary>
         /// Because of the early return, the tree is built at most once per instance, whether the
         /// constructor or Calculate triggers it.
         /// </summary>
         internal void ParseProgram() {
            if (program != null) {
               return;
            }
            program = new List<Operation>();
            // Token scratch space handed to the lexer and reused across the whole recursive parse;
            // each token's text is read from its first length bytes.
            byte[] buffer = new byte[64];
            PdfLexer lexer = new PdfLexer(((PdfCosStream)FunctionDictionary).DecodedStream);
            // A well-formed stream is one braced group, so the top level parses to a single Block
            // entry, e.g. "{ 2 mul }" gives [Block[2 push, mul, return]].
            bool success = ParseBlock(program, lexer, buffer);
            // Unwrapping that lone Block lets Execute run the body directly; left wrapped, Execute
            // would pass over it, because Block entries only run through if or ifelse.
            if (program.Count == 1) {
               if (program[0].Type == OperationType.Block) {
                  program = program[0].Block;
               }
            }
         }
         /// <summary>
         /// Kind of an Operation; Boolean is 0, so an Operation made with the parameterless
         /// constructor starts as Boolean with value 0.
         /// </summary>
         enum OperationType {
            Boolean = 0, Number, Operator, Block
         }
         /// <summary>
         /// One parsed program step. Value carries the payload: the literal for Number, the index
         /// into operatorNames for Operator, 0 or 1 for Boolean, and for blocks built by
         /// ParseFlatProgram a position in the flat list.
         /// </summary>
         class Operation {
            OperationType type;
            double value;
            List<Operation> block;
            internal Operation() { }
            /// <summary>
            /// Only this constructor allocates the child list, and only for Block; the
            /// parameterless one leaves Block null.
            /// </summary>
            internal Operation(OperationType type, double value) {
               this.type = type;
               if (type == OperationType.Block) {
                  block = new List<Operation>();
               }
               this.value = value;
            }
            internal OperationType Type {
               get { return type; }
               set { type = value; }
            }
            internal double Value {
               get { return value; }
               set { this.value = value; }
            }
            internal List<Operation> Block {
               get { return block; }
            }
            /// <summary>
            /// Short text for inspecting a step, e.g. Number 3 gives "3 push" and an Operator
            /// holding the index of "add" gives "add".
            /// </summary>
            public virtual string Describe() {
               string text = "";
               switch (type) {
                  case OperationType.Operator:
                     text = operatorNames[(int)value];
                     break;
                  case OperationType.Number:
                     text = string.Format("{0} push", value);
                     break;
                  case OperationType.Boolean:
                     // Booleans are stored as numbers, so any nonzero value reads as true.
                     text = string.Format("{0}", !(value == 0));
                     break;
                  case OperationType.Block:
                     text = string.Format("Block: {0} calls", block.Count);
                     break;
                  default:
                     text = string.Format("{0}:{1}", type, value);
                     break;
               }
               return text;
            }
         }
         /// <summary>
         /// Runs the function for one input point; input must hold at least InputCount values, and
         /// extra ones are ignored. With Domain [0 1] and Range [0 1], an input of 1.5 is pushed as
         /// 1, and an output of -0.2 left on the stack comes back as 0.
         /// </summary>
         [EditorBrowsable(EditorBrowsableState.Never)]
         public override double[] Calculate(double[] input) {
            OperandStack stack = new OperandStack();
            int inputCount = InputCount;
            int outputCount = FunctionOutputCount;
            double[] output = new double[outputCount];
            double[] domain = Domain;
            double[] range = Range;

            // Each input is clipped to its Domain pair, [2i] as lower and [2i+1] as upper bound,
            // and pushed in order so the last input ends on top.
            for (int i = 0; i < inputCount; i++) {
               double value = input[i] > domain[2 * i + 1] ? domain[2 * i + 1] : input[i] < domain[2 * i] ? domain[2 * i] : input[i];
               stack.PushNumber(value);
            }

            // Called here so functions built from bytes are parsed on first use.
            ParseProgram();
            Execute(program, stack);

            // Outputs are popped from the top, so the last value on the stack becomes the last
            // output: with stack [.. a b] and two outputs, output[1] = b and output[0] = a. If the
            // program leaves too few values, PopNumber gives 0 for the missing ones, which is then
            // clipped to Range.
            for (int i = outputCount - 1; i >= 0; i--) {
               double value = stack.PopNumber();
               output[i] = value > range[2 * i + 1] ? range[2 * i + 1] : value < range[2 * i] ? range[2 * i] : value;
            }

            return output;
         }
         /// <summary>
         /// Recursive-descent parser for one brace level: appends each token to block as an
         /// Operation and recurses for each nested group. It returns true only when a closing
         /// activeAddress token ends the level; running out of tokens, a parentGenerator token, an
         /// unknown keyword or any other token kind stops it with false.
         /// </summary>
         bool ParseBlock(List<Operation> block, PdfLexer lexer, byte[] buffer) {
            bool success = true;
            int length = 0;
            ConnectionStack tokenType = ConnectionStack.activeHandler;
            Operation operation = null;

            while (success) {
               length = lexer.ReadToken(buffer, out tokenType);
               // A negative length means the lexer has no more tokens.
               if (length < 0) {
                  success = false;
                  break;
               }
               switch (tokenType) {
                  case ConnectionStack.parentGenerator:
                     success = false;
                     break;
                  // Both variableToken and rootSession tokens are read as numbers by
                  // PdfTokenConverter from the buffer bytes.
                  case ConnectionStack.variableToken:
                  case ConnectionStack.rootSession:
                     double number = PdfTokenConverter.ParseNumber(buffer, 0, length);
                     operation = new Operation(OperationType.Number, number);
                     block.Add(operation);
                     break;
                  // A captionInstance token opens a group; the Block entry is added before its
                  // body is parsed, so an if or ifelse later in this list finds it just before
                  // itself.
                  case ConnectionStack.captionInstance:
                     operation = new Operation(OperationType.Block, 0);
                     block.Add(operation);
                     ParseBlock(operation.Block, lexer, buffer);
                     break;
                  // Closing the group appends a return operator, so Execute leaves this block's
                  // loop here, and hands true back to the caller's level.
                  case ConnectionStack.activeAddress:
                     operation = new Operation();
                     operation.Type = OperationType.Operator;
                     operation.Value = Array.IndexOf(operatorNames, "return");
                     block.Add(operation);
                     return true;
                  // Keywords are decoded with PdfWinAnsiEncoding.FreePlugin.HideOptions and must
                  // match an operatorNames entry exactly; if and ifelse become plain operators
                  // whose operands are the one or two Block entries just before them.
                  case ConnectionStack.idCount:
                     string name = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, length);
                     int operatorIndex = Array.IndexOf(operatorNames, name);
                     if (operatorIndex < 0) {
                        success = false;
                     } else {
                        operation = new Operation(OperationType.Operator, operatorIndex);
                        block.Add(operation);
                     }
                     break;
                  default:
                     success = false;
                     break;
               }
            }
            return success;
         }
         /// <summary>
         /// Builds a flat layout in the program field instead of a tree: each conditional gets four
         /// header entries followed by its branch bodies inline. For "if", header[0] is the if
         /// operator, header[2] holds the branch start and header[3] the index just past it. For
         /// "ifelse", header[1] holds the start of the second (false) branch, header[2] the first
         /// (true) branch and header[3] the end. Each branch ends with the return entry its closing
         /// token adds.
         /// </summary>
         bool ParseFlatProgram(PdfLexer lexer, byte[] buffer) {
            bool success = true;
            int length = 0;
            ConnectionStack tokenType = ConnectionStack.activeHandler;
            Operation operation = null;
            int headerIndex = -1;
            int firstBlockIndex = -1;
            int secondBlockIndex = -1;
            while (success) {
               length = lexer.ReadToken(buffer, out tokenType);
               if (length < 0) {
                  success = false;
                  break;
               }
               switch (tokenType) {
                  case ConnectionStack.parentGenerator:
                     success = false;
                     break;
                  case ConnectionStack.variableToken:
                  case ConnectionStack.rootSession:
                     double number = PdfTokenConverter.ParseNumber(buffer, 0, length);
                     operation = new Operation(OperationType.Number, number);
                     program.Add(operation);
                     break;
                  case ConnectionStack.captionInstance:
                     // The four placeholders come from the parameterless constructor, so they stay
                     // Boolean 0 until the keyword after the branches fills them in; header[1]
                     // keeps that state for if.
                     headerIndex = program.Count;
                     program.Add(new Operation());
                     program.Add(new Operation());
                     program.Add(new Operation());
                     program.Add(new Operation());
                     firstBlockIndex = program.Count;
                     // The recursion parses the first branch straight into program and comes back
                     // once its closing token has been read.
                     success = ParseFlatProgram(lexer, buffer);
                     if (success) {
                        length = lexer.ReadToken(buffer, out tokenType);
                        if (length < 0) {
                           success = false;
                        } else {
                           // A second opening token right after the first branch means an ifelse;
                           // its body starts at secondBlockIndex.
                           if (tokenType == ConnectionStack.captionInstance) {
                              secondBlockIndex = program.Count;
                              success = ParseFlatProgram(lexer, buffer);
                              if (!success) break;
                              length = lexer.ReadToken(buffer, out tokenType);
                              if (length < 0) {
                                 success = false;
                                 break;
                              }
                           }
                           if (tokenType == ConnectionStack.idCount) {
                              string keyword = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, length);
                              if (keyword == "if") {
                                 // An if must follow exactly one branch and an ifelse exactly two;
                                 // any other pairing or keyword stops parsing with false.
                                 if (secondBlockIndex >= 0) {
                                    success = false;
                                 } else {
                                    program[headerIndex].Type = OperationType.Operator;
                                    program[headerIndex].Value = Array.IndexOf(operatorNames, "if");
                                    program[headerIndex + 2].Type = OperationType.Block;
                                    program[headerIndex + 2].Value = firstBlockIndex;
                                    program[headerIndex + 3].Type = OperationType.Block;
                                    // program.Count here is the index just after the last branch,
                                    // e.g. a header at 5 with a two-entry branch at 9..10 stores
                                    // 11.
                                    program[headerIndex + 3].Value = program.Count;
                                 }
                              } else if (keyword == "ifelse") {
                                 if (secondBlockIndex < 0) {
                                    success = false;
                                 } else {
                                    program[headerIndex].Type = OperationType.Operator;
                                    program[headerIndex].Value = Array.IndexOf(operatorNames, "ifelse");
                                    program[headerIndex + 1].Type = OperationType.Block;
                                    program[headerIndex + 1].Value = secondBlockIndex;
                                    program[headerIndex + 2].Type = OperationType.Block;
                                    program[headerIndex + 2].Value = firstBlockIndex;
                                    program[headerIndex + 3].Type = OperationType.Block;
                                    program[headerIndex + 3].Value = program.Count;
                                 }
                              } else {
                                 success = false;
                              }
                           } else {
                              success = false;
                           }
                        }
                     }
                     break;
                  case ConnectionStack.activeAddress:
                     operation = new Operation();
                     operation.Type = OperationType.Operator;
                     operation.Value = Array.IndexOf(operatorNames, "return");
                     program.Add(operation);
                     return true;
                  case ConnectionStack.idCount:
                     string name = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, length);
                     int operatorIndex = Array.IndexOf(operatorNames, name);
                     if (operatorIndex < 0) {
                        success = false;
                     } else {
                        operation = new Operation(OperationType.Operator, operatorIndex);
                        program.Add(operation);
                     }
                     break;
                  default:
                     success = false;
                     break;
               }
            }
            return success;
         }
         /// <summary>
         /// Interprets one operation list against the shared stack. Number entries push their value
         /// and Operator entries dispatch on their name, while Boolean and Block entries are passed
         /// over. A Block only runs when a following if or ifelse calls Execute on it recursively.
         /// A return operator, which closes every completed group, leaves only this level's loop.
         /// </summary>
         void Execute(List<Operation> operations, OperandStack stack) {
            // Scratch operands reused by all cases; each case sets the ones it reads before using
            // them.
            int intA = 0;
            int intB = 0;
            double numA = 0;
            double numB = 0;
            bool boolA = true;
            bool boolB = true;
            for (int i = 0; i < operations.Count; i++) {
               OperationType type = operations[i].Type;
               switch (type) {
                  case OperationType.Number:
                     stack.PushNumber(operations[i].Value);
                     break;
                  case OperationType.Operator:
                     string operatorName = operatorNames[(int)operations[i].Value];
                     switch (operatorName) {
                        case "abs":
                           stack.PushNumber(Math.Abs(stack.PopNumber()));
                           break;
                        case "add":
                           numA = stack.PopNumber();
                           numB = stack.PopNumber();
                           stack.PushNumber(numA + numB);
                           break;
                        // and, or and xor check only the top entry's kind: a boolean on top makes
                        // both operands booleans, otherwise both are cast to int for a bitwise
                        // result, e.g. 12 10 and gives 8.
                        case "and":
                           if (stack.TopIsBoolean) {
                              boolA = stack.PopBoolean();
                              boolB = stack.PopBoolean();
                              stack.PushBoolean(boolA & boolB);
                           } else {
                              intA = (int)stack.PopNumber();
                              intB = (int)stack.PopNumber();
                              stack.PushNumber(intA & intB);
                           }
                           break;
                        // The operands are num then den, popped in reverse; the angle is in
                        // degrees and moved into [0, 360), e.g. -1 0 atan gives atan2(-1, 0) =
                        // -90, pushed as 270.
                        case "atan":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           numA = Math.Atan2(numA, numB) * 180 / Math.PI;
                           if (numA < 0) numA += 360;
                           stack.PushNumber(numA);
                           break;
                        // A positive shift moves left; a negative one shifts the value's bits as
                        // unsigned, so zeros come in at the top: 1 3 bitshift gives 8, and -8 -1
                        // bitshift gives 2147483644 rather than -4.
                        case "bitshift":
                           intB = (int)stack.PopNumber();
                           intA = (int)stack.PopNumber();
                           if (intB > 0)
                              stack.PushNumber(intA << intB);
                           else if (intB < 0)
                              stack.PushNumber(((uint)intA) >> -intB);
                           else
                              stack.PushNumber(intA);
                           break;
                        case "ceiling":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Ceiling(numA));
                           break;
                        case "copy":
                           stack.Copy();
                           break;
                        // cos and sin take degrees, converted to radians for Math.
                        case "cos":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Cos(numA * Math.PI / 180));
                           break;
                        // cvi truncates toward zero through the int cast, e.g. -2.7 gives -2.
                        case "cvi":
                           stack.PushNumber((int)stack.PopNumber());
                           break;
                        // Popping and pushing again retags the top entry as a number, so a boolean
                        // true becomes the number 1.
                        case "cvr":
                           stack.PushNumber(stack.PopNumber());
                           break;
                        // div works on doubles, so a zero divisor gives infinity or NaN rather
                        // than an exception.
                        case "div":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushNumber(numA / numB);
                           break;
                        case "dup":
                           stack.Dup();
                           break;
                        // Comparisons pop numbers, so booleans compare as 1 and 0; the result is
                        // pushed with the boolean kind.
                        case "eq":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA == numB);
                           break;
                        case "exch":
                           stack.Exch();
                           break;
                        case "exp":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Pow(numA, numB));
                           break;
                        case "false":
                           stack.PushBoolean(false);
                           break;
                        case "floor":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Floor(numA));
                           break;
                        case "ge":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA >= numB);
                           break;
                        case "gt":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA > numB);
                           break;
                        // idiv casts both operands to int and divides toward zero, e.g. -7 2 idiv
                        // gives -3; a zero divisor throws DivideByZeroException.
                        case "idiv":
                           intB = (int)stack.PopNumber();
                           intA = (int)stack.PopNumber();
                           stack.PushNumber(intA / intB);
                           break;
                        // index pops n and copies the entry n places below the top, so 0 index
                        // acts like dup.
                        case "index":
                           stack.Index();
                           break;
                        case "le":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA <= numB);
                           break;
                        case "ln":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Log(numA));
                           break;
                        case "log":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Log10(numA));
                           break;
                        case "lt":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA < numB);
                           break;
                        // mod also works on ints and keeps the sign of the dividend, e.g. -7 3 mod
                        // gives -1; a zero divisor throws here too.
                        case "mod":
                           intB = (int)stack.PopNumber();
                           intA = (int)stack.PopNumber();
                           stack.PushNumber(intA % intB);
                           break;
                        case "mul":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushNumber(numA * numB);
                           break;
                        case "ne":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushBoolean(numA != numB);
                           break;
                        case "neg":
                           numA = stack.PopNumber();
                           stack.PushNumber(-numA);
                           break;
                        case "not":
                           if (stack.TopIsBoolean) {
                              boolA = stack.PopBoolean();
                              stack.PushBoolean(!boolA);
                           } else {
                              intA = (int)stack.PopNumber();
                              stack.PushNumber(~intA);
                           }
                           break;
                        case "or":
                           if (stack.TopIsBoolean) {
                              boolA = stack.PopBoolean();
                              boolB = stack.PopBoolean();
                              stack.PushBoolean(boolA | boolB);
                           } else {
                              intA = (int)stack.PopNumber();
                              intB = (int)stack.PopNumber();
                              stack.PushNumber(intA | intB);
                           }
                           break;
                        // pop drops the top entry whatever its kind; on an empty stack it does
                        // nothing.
                        case "pop":
                           stack.PopNumber();
                           break;
                        // The shift is popped before the count, matching the PostScript order n j
                        // roll.
                        case "roll":
                           intB = (int)stack.PopNumber();
                           intA = (int)stack.PopNumber();
                           stack.Roll(intA, intB);
                           break;
                        // Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5
                        // gives 4.
                        case "round":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Round(numA));
                           break;
                        case "sin":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Sin(numA * Math.PI / 180));
                           break;
                        case "sqrt":
                           numA = stack.PopNumber();
                           stack.PushNumber(Math.Sqrt(numA));
                           break;
                        case "sub":
                           numB = stack.PopNumber();
                           numA = stack.PopNumber();
                           stack.PushNumber(numA - numB);
                           break;
                        case "true":
                           stack.PushBoolean(true);
                           break;
                        // truncate drops the fraction toward zero through an int cast, the same as
                        // cvi.
                        case "truncate":
                           numA = stack.PopNumber();
                           stack.PushNumber((int)numA);
                           break;
                        case "xor":
                           if (stack.TopIsBoolean) {
                              boolA = stack.PopBoolean();
                              boolB = stack.PopBoolean();
                              stack.PushBoolean(boolA ^ boolB);
                           } else {
                              intA = (int)stack.PopNumber();
                              intB = (int)stack.PopNumber();
                              stack.PushNumber(intA ^ intB);
                           }
                           break;
                        // Relies on the parse order: the branch Block sits just before the if
                        // entry.
                        case "if":
                           boolA = stack.PopBoolean();
                           if (!boolA) break;
                           Execute(operations[i - 1].Block, stack);
                           break;
                        // The true branch is two entries back and the false branch is the entry
                        // just before ifelse, matching bool {a} {b} ifelse.
                        case "ifelse":
                           boolA = stack.PopBoolean();
                           if (boolA)
                              Execute(operations[i - 2].Block, stack);
                           else
                              Execute(operations[i - 1].Block, stack);
                           break;
                        case "return":
                           return;
                        // A name without a case also ends this level.
                        default:
                           return;
                     }
                     break;
                  // Boolean and Block entries push nothing here.
                  default:
                     break;
               }
            }
         }
         /// <summary>
         /// Operand stack kept as two parallel lists: values holds every entry as a double and
         /// kinds tags it, 1 for a number and 0 for a boolean. count always equals the length of
         /// both lists. Pops on an empty stack return a default instead of throwing.
         /// </summary>
         class OperandStack {
            List<double> values;
            List<byte> kinds;
            int count;
            internal OperandStack() {
               values = new List<double>();
               kinds = new List<byte>();
               count = 0;
            }
            internal void PushNumber(double value) {
               values.Add(value);
               kinds.Add(1);
               count++;
            }
            internal void PushBoolean(bool value) {
               // Booleans are stored as 1 or 0 so that numeric pops can read them.
               values.Add(value ? 1 : 0);
               kinds.Add(0);
               count++;
            }
            /// <summary>
            /// Reads the top as a number without checking its kind; an empty stack yields 0.
            /// </summary>
            internal double PopNumber() {
               if (count <= 0) {
                  return 0;
               }
               double value = values[count - 1];
               values.RemoveAt(count - 1);
               kinds.RemoveAt(count - 1);
               count--;
               return value;
            }
            /// <summary>
            /// Copies the top together with its kind; does nothing when empty.
            /// </summary>
            internal void Dup() {
               if (count <= 0) {
                  return;
               }
               values.Add(values[count - 1]);
               kinds.Add(kinds[count - 1]);
               count++;
            }
            /// <summary>
            /// Swaps both value and kind of the top two; with fewer than two entries it does
            /// nothing.
            /// </summary>
            internal void Exch() {
               if (count <= 1) {
                  return;
               }
               double top = values[count - 1];
               double second = values[count - 2];
               values[count - 1] = second;
               values[count - 2] = top;
               byte topKind = kinds[count - 1];
               byte secondKind = kinds[count - 2];
               kinds[count - 1] = secondKind;
               kinds[count - 2] = topKind;
            }
            /// <summary>
            /// Pops n, then pushes a copy of the entry n below the new top, e.g. [a b c] with 2
            /// index gives [a b c a]. An n outside 0..count-1 is consumed and nothing is added.
            /// </summary>
            internal void Index() {
               int position = (int)PopNumber();
               if (position < 0 || position >= count) {
                  return;
               }
               values.Add(values[count - position - 1]);
               kinds.Add(kinds[count - position - 1]);
               count++;
            }
            /// <summary>
            /// Pops n and appends the top n entries in their order, e.g. [a b c] with 2 copy gives
            /// [a b c b c]; an n below 1 or above the stack size is only consumed.
            /// </summary>
            internal void Copy() {
               int itemCount = (int)PopNumber();
               if (itemCount <= 0 || itemCount > count) {
                  return;
               }
               int start = values.Count - itemCount;
               for (int i = 0; i < itemCount; i++) {
                  values.Add(values[start + i]);
                  kinds.Add(kinds[start + i]);
                  count++;
               }
            }
            /// <summary>
            /// Any value above 0 counts as true, so the number 1 and boolean true both read true;
            /// an empty stack yields false.
            /// </summary>
            internal bool PopBoolean() {
               if (count <= 0) {
                  return false;
               }
               double value = values[count - 1];
               values.RemoveAt(count - 1);
               kinds.RemoveAt(count - 1);
               count--;
               return value > 0;
            }
            /// <summary>
            /// False on an empty stack, so and, or, xor and not then take their integer path.
            /// </summary>
            internal bool TopIsBoolean {
               get {
                  if (count <= 0) {
                     return false;
                  }
                  return kinds[count - 1] == 0;
               }
            }
            /// <summary>
            /// Rotates the top itemCount entries by shift places toward the top, the top entry
            /// wrapping to the bottom of the window each step: [a b c] with 3 1 gives [c a b], and
            /// 3 -1 becomes shift 2, giving [b c a]. A count above the stack size is clamped to it.
            /// </summary>
            internal void Roll(int itemCount, int shift) {
               if (itemCount <= 0) {
                  return;
               }
               if (itemCount > values.Count) {
                  itemCount = values.Count;
               }
               if (itemCount == 0) {
                  return;
               }
               // Bringing the shift into 0..itemCount-1 bounds the loop and turns a negative roll
               // into the equivalent positive one.
               shift %= itemCount;
               if (shift < 0) {
                  shift += itemCount;
               }
               for (int i = 0; i < shift; i++) {
                  double topValue = values[count - 1];
                  byte topKind = kinds[count - 1];
                  for (int j = count - 1; j > count - itemCount; j--) {
                     values[j] = values[j - 1];
                     kinds[j] = kinds[j - 1];
                  }
                  values[count - itemCount] = topValue;
                  kinds[count - itemCount] = topKind;
               }
            }
         }
      }
   }
