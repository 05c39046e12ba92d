using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// PdfContentParser is used for parsing pdf content streams and notify the endusers about changes in the content stream:
	/// by calling a predefined method for each operator. In order for the user to get notification for changes on its own,
	/// one should inherit from this class and override the methods for operators that he is interested in.
	/// PdfContentParser provides basic functionality for updated the graphics state during content parsing.
	/// 
	/// <para lang="cs">
	/// PdfContentParser je tøída, která slouží k pojmenování PDF obsahuje proudy a upozorní konce uživatelù se zmìnami v toku obsahu tím,
	/// volání pøedem urèené metody pro každý operátor. Aby uživatel mohl získat oznámení o zmìnách ve vlastním,
	/// je tøeba zdìdit z této tøídy a pøepsat metody pro operátory, které jsou zájmu.
	/// PdfContentParser poskytuje základní funkce pro aktualizovanou grafického stavu bìhem obsahu analýzy.
	/// </para>
	/// </summary>
	/// <example> 
	/// A minimal example of inheriting this class to handle the "BT" operator is being shown here.
	/// <code title="Inheriting PdfContentParser and extending GetTextObjects functionality" lang="C#">
	/// using Sample.Mivoza.Pdf;
	/// using System;
	/// using System.Collections.Generic;
	/// using System.Text;
	/// using Mivoza.Pdf;
	/// using Mivoza.Pdf.Content;
	/// using Mivoza.Pdf.Core;
	/// using Mivoza.Pdf.Core.Cos;
	/// using Mivoza.Pdf.Graphics;
	/// using Mivoza.Pdf.Graphics.Operators;
	/// using Mivoza.Pdf.Graphics.Text;
	/// using Mivoza.Pdf.Objects;
	/// 
	/// namespace Sample.Mivoza.Pdf
	/// {
	///     public class DemoPdfContentParser : PdfContentParser
	///     {
	///         public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
	///         {
	///             if(op == PdfContentStreamOperatorType.BeginText)
	///             {
	///                 MessageBox.Show("BT");
	///             }
	///         }
	///     }
	/// }
	/// </code> 
	/// <code title="Inheriting PdfContentParser and extending GetTextObjects functionality" lang="VB">
	/// Imports Sample.Mivoza.Pdf
	/// Imports System
	/// Imports System.Collections.Generic
	/// Imports System.Text
	/// Imports Mivoza.Pdf
	/// Imports Mivoza.Pdf.Content
	/// Imports Mivoza.Pdf.Core
	/// Imports Mivoza.Pdf.Core.Cos
	/// Imports Mivoza.Pdf.Graphics
	/// Imports Mivoza.Pdf.Graphics.Operators
	/// Imports Mivoza.Pdf.Graphics.Text
	/// Imports Mivoza.Pdf.Objects
	/// 
	/// Namespace Sample.Mivoza.Pdf
	///     Public Class DemoPdfContentParser
	///         Inherits PdfContentParser
	///         Public Overrides Sub HandleOperator(ByVal op As PdfContentStreamOperatorType, ByVal doubleOperands As Double(), ByVal objectOperands As List(Of PdfCosObject))
	///             If op = PdfContentStreamOperatorType.BeginText Then
	///                 MessageBox.Show("BT")
	///             End If
	///         End Sub
	///     End Class
	/// End Namespace
	/// </code>
	/// <code lang="VB.NET">
	/// ' import Mivoza.Pdf, Mivoza.Pdf.Content, Mivoza.Pdf.Graphics.Operators, System.Collections.Generic
	/// ' to the current module frame
	/// Imports Mivoza.Pdf
	/// Imports Mivoza.Pdf.Content
	/// Imports Mivoza.Pdf.Graphics.Operators
	/// Imports System.Collections.Generic
	/// 
	/// Public Class DemoPdfContentParser
	///     Inherits PdfContentParser
	///     
	///     Public Overrides Sub HandleOperator(ByVal op As PdfContentStreamOperatorType, ByVal doubleOperands As Double(), ByVal objectOperands As List(Of PdfCosObject))
	///     
	///         If op = PdfContentStreamOperatorType.BeginText then
	///         
	///             MessageBox.Show("BT")
	///         
	///         End If
	///     
	///     End Sub
	/// End Class
	/// </code>
	/// </example>
	public class PdfContentParser
	{
		/// <summary>
		/// Creates and initializes an instance of PdfContentParser class.
		/// 
		/// <para lang="cs">
		/// Vytvoøí a inicializuje instanci tøídy PdfContentParser.
		/// </para>
		/// </summary>
		public PdfContentParser()
		{
			this.graphicsState = new System.Collections.Generic.Stack<Mivoza.Pdf.Graphics.PdfGraphicsState>();
			this.graphicsState.Push(new Mivoza.Pdf.Graphics.PdfGraphicsState());
			this.objectOperandList = new System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject>();
			this.numericOperands = new double[257];
			this.numericOperands[0] = 0f;
			this.stopRequested = false;
			this.workBuffer = new byte[1048576];
		}

		/// <summary>
		/// Creates and initializes an instance of PdfContentParser class. Instance of PdfGraphicsState that is passed in as argument
		/// is used as initial graphics state.
		/// 
		/// <para lang="cs">
		/// Vytvoøí a inicializuje instance tøídy PdfContentParser. Pøedávaný jako parametr je instance PdfGraphicsState se používá jako poèáteèní stavu grafiky.
		/// </para>
		/// </summary>
		/// <param name="initialGraphicsState">Initial graphics state.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentParser(Mivoza.Pdf.Graphics.PdfGraphicsState initialGraphicsState)
		{
			this.graphicsState = new System.Collections.Generic.Stack<Mivoza.Pdf.Graphics.PdfGraphicsState>();
			this.graphicsState.Push(new Mivoza.Pdf.Graphics.PdfGraphicsState(initialGraphicsState));
			this.objectOperandList = new System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject>();
			this.numericOperands = new double[257];
			this.numericOperands[0] = 0f;
			this.workBuffer = new byte[1048576];
		}

		/// <summary>
		/// Gets or sets context.
		/// 
		/// <para lang="cs">
		/// Pøebírá nebo nastavuje kontext.
		/// </para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Context
		{
			get
			{
				return this.context;
			}
			set
			{
				this.context = value;
			}
		}

		/// <summary>
		/// Reads the content stream and calls the appropriate method for each operator in the content stream.
		/// 
		/// <para lang="cs">
		/// Pøeète obsah proudu a volá odpovídající metodu pro každého operátora v obsahu proudu.
		/// </para>
		/// </summary>
		/// <param name="stream">Stream instance that represents content stream.</param>
		/// <param name="clearOperandsList">A value indicating whether operands array should be reinitialized. This should be set to false if we parse content stream part by part.</param>
		/// <param name="notifyEndParsing">A value indicating whether HandleEndParsing method should be called after content stream parsing is finished.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ParseContent(Mivoza.Pdf.Core.PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
		{
			int tokenLength = 0;
			bool endOfContent = false;
			this.operatorStartIndex = this.operatorEndIndex = 0L;
			if(clearOperandsList)
			{
				objectOperandList.Clear();
				this.numericOperands[0] = 0f;
			}

			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject = null;
			this.streamParser = new Mivoza.Pdf.NetStandard.PdfObjectParser(stream);
			while(!endOfContent)
			{
				if(this.stopRequested)
				{
					break;
				}
				Mivoza.Pdf.NetStandard.ConnectionStack connectionStack;
				tokenLength = this.streamParser.Lexer.ReadToken(this.workBuffer, out connectionStack);
				if(tokenLength<0)
				{
					throw new Mivoza.Pdf.Core.Exceptions.PdfInvalidPageContentException("Invalid token in page content stream.");
				}
				switch(connectionStack)
				{
					case Mivoza.Pdf.NetStandard.ConnectionStack.dataAvailable:
					case Mivoza.Pdf.NetStandard.ConnectionStack.parentGenerator:
						endOfContent = true;
						break;
					case Mivoza.Pdf.NetStandard.ConnectionStack.sessionCollection:
						pdfCosObject = this.streamParser.ParseArray(this.workBuffer, 0L, 0);
						this.objectOperandList.Add(pdfCosObject);
						break;
					case Mivoza.Pdf.NetStandard.ConnectionStack.filterList:
						pdfCosObject = this.streamParser.ParseDictionary(this.workBuffer, 0L, 0);
						this.objectOperandList.Add(pdfCosObject);
						break;
					case Mivoza.Pdf.NetStandard.ConnectionStack.reasonHeader:
						pdfCosObject = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + Mivoza.Pdf.NetStandard.PdfWinAnsiEncoding.FreePlugin.HideOptions(this.workBuffer, 0, tokenLength));
						this.objectOperandList.Add(pdfCosObject);
						break;
					case Mivoza.Pdf.NetStandard.ConnectionStack.variableToken:
					case Mivoza.Pdf.NetStandard.ConnectionStack.rootSession:
						if(this.numericOperands[0] >= this.numericOperands.Length - 1)
						{
							throw new Mivoza.Pdf.Core.Exceptions.PdfInvalidPageContentException("Too many operands in page content stream.");
						}
						this.numericOperands[0] += 1.0;
						this.numericOperands[(int)this.numericOperands[0]] = Mivoza.Pdf.NetStandard.PdfTokenConverter.ParseNumber(this.workBuffer, 0, tokenLength);
						break;
					case Mivoza.Pdf.NetStandard.ConnectionStack.generator:
					{
						byte[] array = new byte[tokenLength];
						System.Array.Copy(this.workBuffer, array, tokenLength);
						pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosString();
						(pdfCosObject as Mivoza.Pdf.Core.Cos.PdfCosString).BinaryValue = array;
						this.objectOperandList.Add(pdfCosObject);
						break;
					}
					case Mivoza.Pdf.NetStandard.ConnectionStack.idCount:
						this.operatorStartIndex = this.operatorEndIndex;
						this.operatorEndIndex = stream.Position;
						Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType operatorType = PdfContentStreamOperator.SplitOptions(this.workBuffer, tokenLength);
						this.HandleOperator(operatorType, this.numericOperands, this.objectOperandList);
						objectOperandList.Clear();
						this.numericOperands[0] = 0f;
						break;
				}
			}
			if(notifyEndParsing && !this.stopRequested)
			{
				this.HandleEndParsing();
			}
			this.streamParser = null;
		}

		/// <summary>
		/// Method that is called for each operator in the content stream.
		/// </summary>
		/// <param name="op">Operator.</param>
		/// <param name="doubleOperands">Array of all double precision operands (all operands that were numeric objects).</param>
		/// <param name="objectOperands">List of all PdfCosObject operands (all operands that are not numeric).</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleOperator(Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType op, double[] doubleOperands, System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject> objectOperands)
		{
		}

		/// <summary>
		/// Method to be called when end of content stream has been reached and notifyEndParsing is set to true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleEndParsing()
		{
		}

		/// <summary>
		/// Stops the parsing as soon as possible.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Stop()
		{
			this.stopRequested = true;
		}

		/// <summary>
		/// Initializes the graphics state used while parsing with the specified instance.
		/// 
		/// <para lang="cs">
		/// Inicializuje graphics stav pou¾ívá pøi zpracování se zadanou instancí.
		/// </para>
		/// </summary>
		/// <param name="initialState">Instance of PdfGraphicsState object.</param>
		internal void AllocateReference(Mivoza.Pdf.Graphics.PdfGraphicsState initialState)
		{
			this.graphicsState.Clear();
			this.graphicsState.Push(initialState);
		}

		/// <summary>
		/// Checks whether the count of preceding operands matches expected count for the specified operator.
		/// </summary>
		/// <param name="op">Operator that is checked.</param>
		/// <param name="doubleOperands">Array of numeric operands.</param>
		/// <param name="objectOperands">List of non-numeric operands.</param>
		/// <returns>
		/// true if the count of preceding operands matches expected count for the specified operator
		/// and the types of the preceding objects are valid for the operator,
		/// otherwise, false
		/// </returns>
		protected bool IsValidOperator(Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType op, double[] doubleOperands, System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject> objectOperands)
		{
			bool result = true;
			switch(op)
			{
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.ConcatenateMatrix:
					result = (doubleOperands[0] == 6.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.CCurveTo:
					result = (doubleOperands[0] == 6.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.LineTo:
					result = (doubleOperands[0] == 2.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.MoveTo:
					result = (doubleOperands[0] == 2.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.MoveTextPosition:
					result = (doubleOperands[0] == 2.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.MoveTextPositionSetLeading:
					result = (doubleOperands[0] == 2.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.Rectangle:
					result = (doubleOperands[0] == 4.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetCharacterSpacing:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetCmykFill:
					result = (doubleOperands[0] == 4.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetCmykStroke:
					result = (doubleOperands[0] == 4.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetFillColorSpace:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetFlatnessTolerance:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetGrayFill:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetGrayStroke:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetGraphicsState:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetLineCap:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetLineJoin:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetLineWidth:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetMiterLimit:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetRgbFill:
					result = (doubleOperands[0] == 3.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetRgbStroke:
					result = (doubleOperands[0] == 3.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetShading:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetStrokeColorSpace:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextFontAndSize:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextHorizontalScaling:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextLeading:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextMatrix:
					result = (doubleOperands[0] == 6.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextRendering:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetTextRise:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.SetWordSpacing:
					result = (doubleOperands[0] == 1.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.ShowText:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosString);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.ShowText2:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosArray);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.ShowText3:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosString);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.ShowText4:
					result = (doubleOperands[0] == 2.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosString);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.VCurveTo:
					result = (doubleOperands[0] == 4.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.YCurveTo:
					result = (doubleOperands[0] == 4.0 && objectOperands.Count == 0);
					break;
				case Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperatorType.DisplayXObject:
					result = (doubleOperands[0] == 0.0 && objectOperands.Count == 1 && objectOperands[0] is Mivoza.Pdf.Core.Cos.PdfCosName);
					break;
			}
			return result;
		}

		/// <summary>
		/// Does lookup in the provided Resources dictionary and the parent page resources objects for the font resource.
		/// </summary>
		/// <param name="containerDictionary"></param>
		/// <param name="fontID">Font resource identifier.</param>
		/// <returns>Font dictionary of page resources.</returns>
		protected Mivoza.Pdf.Core.Cos.PdfCosDictionary FindFontInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName fontID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.Font] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[fontID] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		/// <summary>
		/// Does lookup in provided Resources dictionary and parent page resources for the color space resource.
		/// </summary>
		/// <param name="containerDictionary"></param>
		/// <param name="colorSpaceID">Color space resource identifier.</param>
		/// <returns>ColorSpace dictionary of page resources.</returns>
		protected Mivoza.Pdf.Core.Cos.PdfCosObject FindColorSpaceInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName colorSpaceID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject = null;
			if(colorSpaceID.Value == "/DeviceRGB" || colorSpaceID.Value == "/DeviceCMYK" || colorSpaceID.Value == "/DeviceGray")
			{
				return colorSpaceID;
			}
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						pdfCosObject = pdfCosDictionary2[colorSpaceID];
					}
				}
				if(pdfCosObject != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return pdfCosObject;
		}

		/// <summary>
		/// Does lookup in provided Resources dictionary and parent page resources for the XObject resource.
		/// </summary>
		/// <param name="containerDictionary"></param>
		/// <param name="xObjectID">XObject resource identifier.</param>
		/// <returns>PdfCosStream object that represents XObject resource.</returns>
		protected Mivoza.Pdf.Core.Cos.PdfCosStream FindXObjectInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName xObjectID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosStream result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.XObject] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[xObjectID] as Mivoza.Pdf.Core.Cos.PdfCosStream);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		protected Mivoza.Pdf.Core.Cos.PdfCosDictionary FindShadingInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName shadingID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.Shading] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[shadingID] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		protected Mivoza.Pdf.Core.Cos.PdfCosDictionary FindPatternInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName patternID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.Pattern] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[patternID] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		protected Mivoza.Pdf.Core.Cos.PdfCosDictionary FindExtGStateInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName gsID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.ExtGState] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[gsID] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		protected Mivoza.Pdf.Core.Cos.PdfCosDictionary FindPropertyInResources(Mivoza.Pdf.Core.Cos.PdfCosDictionary containerDictionary, Mivoza.Pdf.Core.Cos.PdfCosName propertyID)
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionary result = null;
			while(containerDictionary != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = containerDictionary[Mivoza.Pdf.Core.PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[Mivoza.Pdf.Core.PdfNames.Properties] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null)
					{
						result = (pdfCosDictionary2[propertyID] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
					}
				}
				if(result != null)
				{
					break;
				}
				containerDictionary = (containerDictionary[Mivoza.Pdf.Core.PdfNames.Parent] as Mivoza.Pdf.Core.Cos.PdfCosDictionary);
			}
			return result;
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the ConcatenateMatrix operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci graf
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="doubleOperands">Array containing operands.</param>
		protected void HandleConcatenateMatrix(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] doubleOperands)
		{
			Mivoza.Pdf.Graphics.PdfMatrix pdfMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
			gs.CTM.Multiply(pdfMatrix);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetStrokeColorSpace operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetStrokeColorSpace.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="container">Resources container object(page, annotation...).</param>
		/// <param name="colorSpaceID">ColorSpace resource identifier used to lookup ColorSpace within page ColorSpace resources.</param>
		protected void HandleSetStrokeColorSpace(Mivoza.Pdf.Graphics.PdfGraphicsState gs, Mivoza.Pdf.Core.Cos.PdfCosDictionary container, Mivoza.Pdf.Core.Cos.PdfCosName colorSpaceID)
		{
			gs.StrokeColorSpaceID = colorSpaceID.Value;
			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject = this.FindColorSpaceInResources(container, colorSpaceID);
			if(pdfCosObject != null)
			{
				gs.StrokeColorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(pdfCosObject);
				if(gs.StrokeColorSpace != null)
				{
					gs.StrokeColorSpace.FreePlugin = colorSpaceID.Value;
					switch(gs.StrokeColorSpace.Type)
					{
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb:
							gs.StrokeColorSpaceID = "/DeviceRGB";
							gs.StrokeColor = new double[3];
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk:
							gs.StrokeColorSpaceID = "/DeviceCMYK";
							gs.StrokeColor = new double[]
						{
							0f,
							0f,
							0f,
							1f
						};
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray:
							gs.StrokeColorSpaceID = "/DeviceGray";
							gs.StrokeColor = new double[1];
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Indexed:
							(gs.StrokeColorSpace as Mivoza.Pdf.Graphics.PdfIndexedColorSpace).Init();
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.IccBased:
						{
							Mivoza.Pdf.Graphics.PdfIccColorSpace pdfIccColorSpace = gs.StrokeColorSpace as Mivoza.Pdf.Graphics.PdfIccColorSpace;
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
							{
								gs.StrokeColor = new double[3];
								break;
							}
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
							{
								gs.StrokeColor = new double[]
							{
								0f,
								0f,
								0f,
								1f
							};
								break;
							}
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
							{
								gs.StrokeColor = new double[1];
								break;
							}
							break;
						}
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern:
							gs.StrokePatternColorID = "/Pattern";
							break;
					}
				}
			}
			else if(colorSpaceID.Value == "/Pattern")
			{
				gs.StrokePatternColorID = "/Pattern";
				gs.StrokeColorSpace = new Mivoza.Pdf.Graphics.PdfPatternColorSpace((Mivoza.Pdf.Graphics.PdfPattern)null);
				gs.StrokeColorSpace.FreePlugin = colorSpaceID.Value;
			}
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetFillColorSpace operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetFillColorSpace.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="container">Resources container object(page, annotation...).</param>
		/// <param name="colorSpaceID">ColorSpace resource identifier used to lookup ColorSpace within page ColorSpace resources.</param>
		protected void HandleSetFillColorSpace(Mivoza.Pdf.Graphics.PdfGraphicsState gs, Mivoza.Pdf.Core.Cos.PdfCosDictionary container, Mivoza.Pdf.Core.Cos.PdfCosName colorSpaceID)
		{
			gs.FillColorSpaceID = colorSpaceID.Value;
			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject = this.FindColorSpaceInResources(container, colorSpaceID);
			if(pdfCosObject != null)
			{
				gs.FillColorSpace = Mivoza.Pdf.Graphics.PdfColorSpace.CreateFromCosColorSpace(pdfCosObject);
				if(gs.FillColorSpace != null)
				{
					gs.FillColorSpace.FreePlugin = colorSpaceID.Value;
					switch(gs.FillColorSpace.Type)
					{
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb:
							gs.FillColorSpaceID = "/DeviceRGB";
							gs.FillColor = new double[3];
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk:
							gs.FillColorSpaceID = "/DeviceCMYK";
							gs.FillColor = new double[]
						{
							0f,
							0f,
							0f,
							1f
						};
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray:
							gs.FillColorSpaceID = "/DeviceGray";
							gs.FillColor = new double[1];
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Indexed:
							(gs.FillColorSpace as Mivoza.Pdf.Graphics.PdfIndexedColorSpace).Init();
							break;
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.IccBased:
						{
							Mivoza.Pdf.Graphics.PdfIccColorSpace pdfIccColorSpace = gs.FillColorSpace as Mivoza.Pdf.Graphics.PdfIccColorSpace;
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Rgb)
							{
								gs.FillColor = new double[3];
								break;
							}
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Cmyk)
							{
								gs.FillColor = new double[]
							{
								0f,
								0f,
								0f,
								1f
							};
								break;
							}
							if(pdfIccColorSpace.AlternateColorSpace.Type == Mivoza.Pdf.Graphics.PdfColorSpaceType.Gray)
							{
								gs.FillColor = new double[1];
								break;
							}
							break;
						}
						case Mivoza.Pdf.Graphics.PdfColorSpaceType.Pattern:
							gs.FillPatternColorID = "/Pattern";
							break;
					}
				}
			}
			else if(colorSpaceID.Value == "/Pattern")
			{
				gs.FillPatternColorID = "/Pattern";
				gs.FillColorSpace = new Mivoza.Pdf.Graphics.PdfPatternColorSpace((Mivoza.Pdf.Graphics.PdfPattern)null);
				gs.FillColorSpace.FreePlugin = colorSpaceID.Value;
			}
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetStrokeColor operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetStrokeColor.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetStrokeColor(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.StrokePatternColorID = "";
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetFillColor operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetFillColor.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetFillColor(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.FillPatternColorID = "";
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetRgbStroke operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetRgbStroke.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetRgbStroke(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceRGB";
			gs.StrokeColorSpace = new Mivoza.Pdf.Graphics.PdfRgbColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetRgbFill operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetRgbFill.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetRgbFill(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceRGB";
			gs.FillColorSpace = new Mivoza.Pdf.Graphics.PdfRgbColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetCmykStroke operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetCmykStroke
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetCmykStroke(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceCMYK";
			gs.StrokeColorSpace = new Mivoza.Pdf.Graphics.PdfCmykColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetCmykFill operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetCmykFill.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetCmykFill(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceCMYK";
			gs.FillColorSpace = new Mivoza.Pdf.Graphics.PdfCmykColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetGrayStroke operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetGrayStroke.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetGrayStroke(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceGray";
			gs.StrokeColorSpace = new Mivoza.Pdf.Graphics.PdfGrayColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetGrayFill operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetGrayFill.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetGrayFill(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceGray";
			gs.FillColorSpace = new Mivoza.Pdf.Graphics.PdfGrayColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetLineWidth operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetLineWidth.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetLineWidth(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.LineWidth = operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetLineCap operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetLineCap.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetLineCap(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.LineCap = (Mivoza.Pdf.Graphics.PdfLineCap)(int)operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetLineJoin operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetLineJoin.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetLineJoin(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.LineJoin = (Mivoza.Pdf.Graphics.PdfLineJoin)(int)operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetDashPattern operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetDashPattern.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		/// <param name="objectOperands">array containing objects operands</param>
		protected void HandleSetLineDashPattern(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands, System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject> objectOperands)
		{
			if(operands[0] > 0.0)
			{
				gs.DashPhase = operands[1];
			}
			if(objectOperands.Count > 0)
			{
				Mivoza.Pdf.Core.Cos.PdfCosArray pdfCosArray = objectOperands[0] as Mivoza.Pdf.Core.Cos.PdfCosArray;
				double[] array = new double[pdfCosArray.Length];
				for(int i = 0; i<array.Length; i++)
				{
					array[i] = pdfCosArray.GetElementAsNumber(i);
				}
				gs.DashPattern = array;
			}
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the BeginText operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance BeginText operátora.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		protected void HandleBeginText(Mivoza.Pdf.Graphics.PdfGraphicsState gs)
		{
			gs.Tm = new Mivoza.Pdf.Graphics.PdfMatrix();
			gs.Tlm = new Mivoza.Pdf.Graphics.PdfMatrix();
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetTextMatrix operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetTextMatrix.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetTextMatrix(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.Tm = new Mivoza.Pdf.Graphics.PdfMatrix(operands[1], operands[2], operands[3], operands[4], operands[5], operands[6]);
			gs.Tlm = new Mivoza.Pdf.Graphics.PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the MoveTextPosition operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora MoveTextPosition.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleMoveTextPosition(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.Tm.Translate(operands[1], operands[2]);
			gs.Tlm = new Mivoza.Pdf.Graphics.PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the MoveTextPositionSetLeading operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora MoveTextPositionSetLeading.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleMoveTextPositionSetLeading(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			this.HandleMoveTextPosition(gs, operands);
			gs.TextLeading = -operands[2];
		}

		/// <summary>
		/// Does updating of provided graphics state instance when the T* operator is invoked.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu, kdy je operátor vyvolána.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		protected void HandleMoveStartNextTextLine(Mivoza.Pdf.Graphics.PdfGraphicsState gs)
		{
			gs.Tm.Translate(0f, -gs.TextLeading);
			gs.Tlm = new Mivoza.Pdf.Graphics.PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetCharacterSpacing operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetCharacterSpacing.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetCharacterSpacing(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.CharacterSpacing = operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetWordSpacing operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetWordSpacing.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetWordSpacing(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.WordSpacing = operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetTextHorizontalScaling operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetTextHorizontalScaling.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetTextHorizontalScaling(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.HorizontalScaling = operands[1]/100;
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetTextLeading operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetTextLeading.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetTextLeading(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.TextLeading = operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetTextRendering operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetTextRendering.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetTextRendering(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.TextRenderingMode = (Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode)(int)operands[1];
		}

		/// <summary>
		/// Does updating of provided graphics state instance for the SetTextRise operator.
		/// 
		/// <para lang="cs">
		/// Provádí aktualizaci grafického stavu poskytnuté instance operátora SetTextRise.
		/// </para>
		/// </summary>
		/// <param name="gs">Graphics state that needs to be updated.</param>
		/// <param name="operands">Array containing all operands.</param>
		protected void HandleSetTextRise(Mivoza.Pdf.Graphics.PdfGraphicsState gs, double[] operands)
		{
			gs.TextRise = operands[1];
		}

		/// <summary>
		/// Handles the logic related to inline image operator.
		/// </summary>
		/// <param name="container">Page, XObject, etc. dictionary.</param>
		/// <param name="imageDictionary">Image dictionary.</param>
		/// <param name="decodeImageData">A value indicating whether image data should be decoded.</param>
		/// <param name="imageDecoderContext">Image decoder context.</param>
		/// <returns>Image object that represents inline image.</returns>
		protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, Mivoza.Pdf.Core.Cos.PdfCosDictionary imageDictionary, bool decodeImageData, Mivoza.Pdf.Imaging.PdfImageDecoderContext imageDecoderContext)
		{
			if(imageDictionary == null)
			{
				imageDictionary = this.streamParser.ParseDictionary(this.workBuffer, 0L, 0);
			}

			int currentByte = this.streamParser.InputStream.Peek();
			if(currentByte == 13 || currentByte == 10 || currentByte == 32)
			{
				this.streamParser.InputStream.ReadByte();
				if(this.streamParser.InputStream.Peek() == 10)
				{
					currentByte = this.streamParser.InputStream.ReadByte();
				}
			}

			Mivoza.Pdf.Core.Cos.PdfCosStream pdfCosStream = imageDictionary.ToStream();
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.CS] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.ColorSpace] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.CS];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.CS] = null;
			}
			Mivoza.Pdf.Core.Cos.PdfCosName colorSpaceName = pdfCosStream[Mivoza.Pdf.Core.PdfNames.ColorSpace] as Mivoza.Pdf.Core.Cos.PdfCosName;
			if(colorSpaceName != null)
			{
				Mivoza.Pdf.Core.Cos.PdfCosObject colorSpaceResource = container.GetColorSpaceResource(colorSpaceName);
				if(colorSpaceResource != null)
				{
					pdfCosStream[Mivoza.Pdf.Core.PdfNames.ColorSpace] = colorSpaceResource;
				}
			}
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.W] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.Width] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.W];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.W] = null;
			}
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.H] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.Height] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.H];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.H] = null;
			}
			if(pdfCosStream["/BPC"] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.BitsPerComponent] = pdfCosStream["/BPC"];
				pdfCosStream["/BPC"] = null;
			}
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.D] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.Decode] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.D];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.D] = null;
			}
			if(pdfCosStream["/IM"] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.ImageMask] = pdfCosStream["/IM"];
				pdfCosStream["/IM"] = null;
			}
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.DP] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.DecodeParms] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.DP];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.DP] = null;
			}
			if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.F] != null)
			{
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.Filter] = pdfCosStream[Mivoza.Pdf.Core.PdfNames.F];
				pdfCosStream[Mivoza.Pdf.Core.PdfNames.F] = null;
			}

			int previousByte = 0;
			PdfVisualImage result = null;
			if(decodeImageData)
			{
				pdfCosStream.InternalStream = this.streamParser.InputStream;
				pdfCosStream.IsInlineImage = true;
				long position = this.streamParser.InputStream.Position;
				result = Mivoza.Pdf.Imaging.PdfImageDecoder.Decode(pdfCosStream, true, true, false, imageDecoderContext);
				long position2 = this.streamParser.InputStream.Position;
				if(position == position2)
				{
					this.streamParser.InputStream.Position = this.streamParser.InputStream.Position + result.ImageStream.Length;
				}
				currentByte = this.streamParser.InputStream.Peek();
				if(currentByte == 73)
				{
					currentByte = 69;
					previousByte = 32;
				}
				else if(currentByte == 69)
				{
					previousByte = 32;
					this.streamParser.InputStream.ReadByte();
				}
			}
			else if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.Filter] == null)
			{
				int width = pdfCosStream.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.Width, 0);
				int height = pdfCosStream.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.Height, 0);
				int bitsPerComponent = pdfCosStream.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.BitsPerComponent, 0);
				int componentCount;
				if(pdfCosStream[Mivoza.Pdf.Core.PdfNames.ColorSpace] != null)
				{
					componentCount = PdfColorSpace.CreateFromCosColorSpace(pdfCosStream[Mivoza.Pdf.Core.PdfNames.ColorSpace]).ColorComponentCount;
				}
				else
				{
					componentCount = 1;
				}
				int rowLength = 0;
				switch(bitsPerComponent)
				{
					case 1:
						rowLength = (width + 7)/8;
						break;
					case 8:
						rowLength = width* componentCount;
						break;
				}
				this.streamParser.InputStream.Position += (long)(height * rowLength);
				currentByte = 32;
			}
			while(currentByte != -1)
			{
				if(currentByte == 69)
				{
					currentByte = this.streamParser.InputStream.ReadByte();
					if(currentByte == 73 && Mivoza.Pdf.NetStandard.PdfSyntaxHelper.IsWhiteSpace(this.streamParser.InputStream.Peek()) && (Mivoza.Pdf.NetStandard.PdfSyntaxHelper.IsWhiteSpace(previousByte) || previousByte == 62 || previousByte == 126))
					{
						break;
					}
				}
				previousByte = currentByte;
				currentByte = this.streamParser.InputStream.ReadByte();
			}
			return result;
		}

		protected System.Collections.Generic.Stack<PdfGraphicsState> graphicsState;

		internal Mivoza.Pdf.NetStandard.PdfObjectParser streamParser;

		private volatile bool stopRequested;

		protected object context;

		protected long operatorStartIndex;

		protected long operatorEndIndex;

		private System.Collections.Generic.List<Mivoza.Pdf.Core.Cos.PdfCosObject> objectOperandList;

		private double[] numericOperands;

		protected byte[] workBuffer;
	}
}
