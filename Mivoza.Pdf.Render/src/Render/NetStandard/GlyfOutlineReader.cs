/*
 * Reads TrueType glyf-table outlines from a font stream and turns them into render paths added to
 * a GlyphDefinition. GetGlyphPath seeks to a simple glyph by its offset, decodes contour ends,
 * flags and delta-encoded coordinates, optionally transforms the points by a matrix, and hands
 * them to CreateGlyphPath. CreateGlyphPath walks each contour, emitting lines and quadratic or
 * cubic curves. GetCompositeGlyphPath reads all component records from the current stream
 * position, then builds a matrix for each and calls GetGlyphPath, so every component becomes its
 * own path on the same glyph. One scratch buffer is shared by all number reads of an instance.
 */
using System;
namespace Mivoza.Pdf.Render.NetStandard
{
  class GlyfOutlineReader
  {
    byte[] buffer = null;
    TrueTypeFontProgram registryList = null;
    internal GlyfOutlineReader(TrueTypeFontProgram list)
    {
      registryList = list;
      // Scratch bytes reused by every number read of this instance.
      buffer = new byte[32];
    } //GlyfOutlineReader
    
    internal void GetGlyphPath(System.IO.Stream stream, uint[] glyphOffsets, int glyphIndex, Mivoza.Pdf.Rendering.Core.Fonts.GlyphDefinition glyph, Mivoza.Pdf.Graphics.PdfMatrix matrix)
    {
      // An index outside the offset table leaves the glyph unchanged. A valid index seeks from the
      // stream start, so the stream's earlier position does not matter.
      if (glyphIndex < 0 || glyphIndex >= glyphOffsets.Length) return;
      long pos = stream.Seek(glyphOffsets[glyphIndex], System.IO.SeekOrigin.Begin);
      short ReadShort = 0;
      short MaxY = 0;
      short MinX = 0;
      short MaxX = 0;
      short MinY = 0;
      
      // The first short is used as the contour count. Zero or negative values, as a composite
      // glyph has, end the read with no path added, and so do counts above 128.
      ReadShort = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      if (ReadShort <= 0 || ReadShort > 128 )
        return;

      MaxY = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      MinX = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      MaxX = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      MinY = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);

      Mivoza.Pdf.Graphics.PdfPoint[] phantomPoints;
      phantomPoints = new Mivoza.Pdf.Graphics.PdfPoint[4] { new Mivoza.Pdf.Graphics.PdfPoint(), new Mivoza.Pdf.Graphics.PdfPoint(), new Mivoza.Pdf.Graphics.PdfPoint(), new Mivoza.Pdf.Graphics.PdfPoint() };

      int i = 0;

      ushort[] endPtsOfContours;
      endPtsOfContours = new ushort[ReadShort];

      for (i = 0; i<ReadShort; i++)
      {
        endPtsOfContours[i] = Mivoza.Pdf.Services.PdfNumberReader.ReadUShort(stream, this.buffer);
      } //for

      // The hinting instructions are skipped by their byte length, since only the outline is
      // drawn.
      int instructionLength = Mivoza.Pdf.Services.PdfNumberReader.ReadUShort(stream, this.buffer);
      stream.Seek(instructionLength, System.IO.SeekOrigin.Current);

      // The point count is the last contour end plus one, so ends {3, 7} give 8 points.
      int nPoints = endPtsOfContours[endPtsOfContours.Length-1] + 1;

      // Four extra slots hold the phantom points appended later, and their flags stay 0.
      Mivoza.Pdf.Graphics.PdfPoint[] points = new Mivoza.Pdf.Graphics.PdfPoint[nPoints + 4];
      byte[] flags = new byte[nPoints+4];

      for (i = 0; i<nPoints; i++)
      {
        points[i] = new Mivoza.Pdf.Graphics.PdfPoint();

        byte flagsData = (byte)Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream);
        flags[i] = flagsData;

        // Flag bit 8 means the next byte is a repeat count; with count 3 the same flag fills the
        // next three points. Writes past the point count are skipped, but the loop still runs
        // through the whole count.
        if ((flags[i] & 8) == 8) // flag repeated
        {
          for (byte v = (byte)Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream); v > 0; v--)
          {
            i++;
            if (i >= nPoints)
              continue;

            flags[i] = flagsData;
            points[i] = new Mivoza.Pdf.Graphics.PdfPoint();
          } //for
        } //if
      } //for

      int v2;
      int lastCoordinateValue;

      lastCoordinateValue = 0;
      v2 = 0;

      for (i = 0; i<nPoints; i++)
      {
        v2 = 0;

        // Bit 2 marks a one-byte X delta whose sign comes from bit 16, where clear means negative.
        // Without bit 2, bit 16 clear means a two-byte signed delta and bit 16 set means X repeats
        // the previous value. For example, bit 2 set, bit 16 clear and byte 5 give -5.
        if ((flags[i] & 2) != 0)
        {
          v2 = Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream);
          if ((flags[i] & 16) == 0)
            v2 = -v2;
        }
        else
        {
          if ((flags[i] & 16) == 0)
            v2 = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
        } //if

        // Coordinates are stored as deltas, so each X is the running sum; deltas 10 and -5 give X
        // values 10 and 5.
        lastCoordinateValue = lastCoordinateValue + v2;

        points[i].X = lastCoordinateValue;
        // Clearing bits 2 and 16 leaves on-curve bit 1 as the only low bit CreateGlyphPath can see
        // set, so it reads 0 or 1 for these points.
        flags[i] = (byte)(flags[i] & ~(2 | 16));
      } //for

      v2 = 0;
      lastCoordinateValue = 0;

      for (i = 0; i<nPoints; i++)
      {
        v2 = 0;

        // Y is decoded the same way with bits 4 and 32, starting again from 0.
        if ((flags[i] & 4) != 0)
        {
          v2 = Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream);
          if ((flags[i] & 32) == 0)
            v2 = -v2;
        }
        else
        {
          if ((flags[i] & 32) == 0)
            v2 = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
        } //if

        lastCoordinateValue = lastCoordinateValue + v2;

        points[i].Y = lastCoordinateValue;
        flags[i] = (byte)(flags[i] & ~(2 | 16));
      } //for

      // Phantom points go after the real points, so contour end indices still address the outline
      // points.
      Array.Copy(phantomPoints, 0, points, nPoints, 4);
      nPoints = nPoints + phantomPoints.Length;

      // A nonzero first phantom X shifts every point left by that amount, the phantom points
      // included.
      if (phantomPoints[0].X != 0)
      {
        var offsetX = phantomPoints[0].X;
        for (int z = 0; z < nPoints; z++)
        {
          points[z].X = points[z].X - offsetX;
        } //for
      } //if

      // A null matrix keeps the points in font units.
      if (matrix != null)
        matrix.TransformPoints(points);

      // If building the path throws, the exception is dropped and this outline adds no path.
      try
      {
        var glyphPath = CreateGlyphPath(endPtsOfContours, points, flags);
        glyph.Paths.Add(glyphPath);
      }
      catch
      {
      }

    } //GetGlyphPath

    /// <summary>
    /// Expects the stream to be placed at a composite glyph's data. It reads four shorts of header
    /// and then the component records.
    /// </summary>
    internal void GetCompositeGlyphPath(System.IO.Stream stream, uint[] glyphOffsets, Mivoza.Pdf.Rendering.Core.Fonts.GlyphDefinition glyph)
    {
      Mivoza.Pdf.Graphics.Fonts.Otf.OtfCompositeGlyph glyphItem = null;
      ushort v1 = 0;

      System.Collections.Generic.List<Mivoza.Pdf.Graphics.Fonts.Otf.OtfCompositeGlyph> glyphList = new System.Collections.Generic.List<Mivoza.Pdf.Graphics.Fonts.Otf.OtfCompositeGlyph>();
      
      short ReadShort = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      short MaxY = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      short MinX = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
      short MaxX = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);

      // Every component record is read before any outline is built, because GetGlyphPath seeks
      // away from this position. Flag bit 0x20 means another record follows.
      do
      {
        glyphItem = new Mivoza.Pdf.Graphics.Fonts.Otf.OtfCompositeGlyph();
        glyphList.Add(glyphItem);

        v1 = Mivoza.Pdf.Services.PdfNumberReader.ReadUShort(stream, this.buffer);

        glyphItem.Flags = v1;
        glyphItem.GlyphIndex = Mivoza.Pdf.Services.PdfNumberReader.ReadUShort(stream, this.buffer);

        glyphItem.XScale = 1f;
        glyphItem.YScale = 1f;

        // Flag bit 0x01 selects two signed shorts for the arguments, otherwise two signed bytes;
        // byte 0xFB is read as -5.
        if ((v1 & 0x01) == 0x01)
        {
          glyphItem.Argument1 = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
          glyphItem.Argument2 = Mivoza.Pdf.Services.PdfNumberReader.ReadShort(stream, this.buffer);
        }
        else
        {
          glyphItem.Argument1 = (sbyte)Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream);
          glyphItem.Argument2 = (sbyte)Mivoza.Pdf.Services.PdfNumberReader.ReadByte(stream);
        } //if

        // The transform data depends on the flags. 0x08 gives one scale for both axes, 0x40
        // separate X and Y scales, and 0x80 a full 2x2, each value being F2Dot14, so 0x4000 reads
        // as 1.0. The flag value 4367 equals 0x110F and is read as the 2x2 form too.
        if ((v1 & 0x08) == 0x08)
        {
          glyphItem.XScale = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
          glyphItem.YScale = glyphItem.XScale;
        }
        else if ((v1 & 0x40) == 0x40)
        {
          glyphItem.XScale = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
          glyphItem.YScale = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
        }
        else if ((v1 & 0x80) == 0x80 || v1 == 4367)
        {
          glyphItem.XScale = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
          glyphItem.Scale01 = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
          glyphItem.Scale10 = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
          glyphItem.YScale = Mivoza.Pdf.Services.PdfNumberReader.ReadF2Dot14(stream, this.buffer);
        } //if
      } while ((v1 & 0x20) != 0);

      // Each matrix starts as identity. Offsets are taken only when bit 0x02 marks the arguments
      // as x and y values, or with the 2x2 form.
      for (int i = 0; i < glyphList.Count; i++)
      {
        double vXScale01 = 1f, vXTSkewX01 = 0f, vXTSkewY01 = 0f, vYScale01 = 1f, vX01 = 0, vY01 = 0;
        glyphItem = glyphList[i];

        if ((glyphItem.Flags & 0x02) == 0x02)
        {
          vX01 = glyphItem.Argument1;
          vY01 = glyphItem.Argument2;
        } //if

        if ((glyphItem.Flags & 0x08) == 0x08 || (glyphItem.Flags & 0x40) == 0x40)
        {
          vXScale01 = glyphItem.XScale;
          vYScale01 = glyphItem.YScale;
        } //if

        if (((glyphItem.Flags & 0x80) == 0x80) || (glyphItem.Flags == 0x110F))
        {
          vX01 = glyphItem.Argument1;
          vY01 = glyphItem.Argument2;
          vXScale01 = glyphItem.XScale;
          vXTSkewX01 = glyphItem.Scale01;
          vXTSkewY01 = glyphItem.Scale10;
          vYScale01 = glyphItem.YScale;
        } //if

        var matrix = new Mivoza.Pdf.Graphics.PdfMatrix(vXScale01, vXTSkewX01, vXTSkewY01, vYScale01, vX01, vY01);

        // Each component is drawn with its own matrix and added as a separate path on the same
        // glyph.
        GetGlyphPath(stream, glyphOffsets, glyphItem.GlyphIndex, glyph, matrix);
      } //for

    } //GetCompositeGlyphPath

    /// <summary>
    /// Walks each contour from its start to its end index, emitting MoveTo, LineTo and curve items.
    /// Some flag patterns it cannot walk make it return null for the whole glyph.
    /// </summary>
    Mivoza.Pdf.Rendering.Core.GraphicPath CreateGlyphPath(ushort[] endPtsOfContours, Mivoza.Pdf.Graphics.PdfPoint[] points, byte[] flags)
    {
      // The path starts with a placeholder item that is removed before returning.
      var path = new Mivoza.Pdf.Rendering.Core.GraphicPath(new Mivoza.Pdf.Rendering.Core.GraphicPathItem() { ItemCommand = Mivoza.Pdf.Rendering.Core.GraphicPathCommand.Unknown, Points = new double[] {} });

      int routeStart = 0;

      int routeEnd = 0;

      double sndpX = 0;
      double sndpY = 0;

      double ctlpX = 0;
      double ctlpY = 0;

      double mpX = 0;
      double mpY = 0;

      double currentX = 0;
      double currentY = 0;

      for (int i = 0; i < endPtsOfContours.Length; i++)
      {
        bool route;
        uint ctlFlags;

        route = true;

        routeEnd = endPtsOfContours[i];

        sndpX = points[routeStart].X;
        sndpY = points[routeStart].Y;

        ctlpX = points[routeEnd].X;
        ctlpY = points[routeEnd].Y;

        mpX = sndpX;
        mpY = sndpY;

        ctlFlags = (byte)(flags[routeStart] & 0x03);
        if (ctlFlags == 0x02)
          return null;

        // A contour that starts off-curve begins at its last point when that point is on-curve,
        // which shortens the walk by one. Otherwise it begins at the midpoint of the first and
        // last points, so (0,0) and (10,20) give (5,10). Stepping routeStart back one lets the
        // loop revisit the first point.
        if (ctlFlags == 0x00) // off curve
        {
          if ((flags[routeEnd] & 0x03) == 0x01) // On curve
          {
            sndpX = ctlpX;
            sndpY = ctlpY;
            routeEnd--;
          }
          else
          {
            sndpX = (sndpX + ctlpX) / 2;
            sndpY = (sndpY + ctlpY) / 2;

            ctlpX = sndpX;
            ctlpY = sndpY;
          } //if

          routeStart--;
        } //if

        path.MoveTo(sndpX, sndpY);

        while (routeStart < routeEnd)
        {
          routeStart++;
          ctlFlags = (byte)(flags[routeStart] & 0x03);
          if (ctlFlags == 0x01) // On curve
          {
            path.LineTo(points[routeStart].X, points[routeStart].Y);
          }
          else if (ctlFlags == 0x00) // off curve
          {
            currentX = points[routeStart].X;
            currentY = points[routeStart].Y;

            bool notContinue = false;

            // Consecutive off-curve points imply an on-curve point halfway between them, so each
            // pair yields a quadratic segment ending at their midpoint.
            while (routeStart < routeEnd)
            {
              routeStart++;
              ctlFlags = (byte)(flags[routeStart] & 0x03);

              double x = points[routeStart].X;
              double y = points[routeStart].Y;

              if (ctlFlags == 0x01) // On curve
              {
                path.QuadCurveTo(currentX, currentY, x, y);
                notContinue = true;
                break;
              }
              else if (ctlFlags != 0x00)
              {
                return null;
              } //if

              double cx = (currentX + x) / 2;
              double cy = (currentY + y) / 2;

              path.QuadCurveTo(currentX, currentY, cx, cy);

              currentX = x;
              currentY = y;
            } //while

            if (notContinue)
              continue;

            // Running off the end of the contour closes it with a curve back to the start, so no
            // closing line is drawn.
            path.QuadCurveTo(currentX, currentY, sndpX, sndpY);
            route = false;
            break;
          }
          else // Control point
          {
            // Flag value 2 marks a cubic control point. It must be followed by a second one, then
            // by the end point or, past the contour end, by the start point.
            if ((routeStart + 1 > routeEnd) || ((flags[routeStart + 1] & 0x03) != 0x02))
              return null;

            routeStart = routeStart + 2;

            double crtlpX1 = points[routeStart - 2].X;
            double crtlpY1 = points[routeStart - 2].Y;

            double crtlpX2 = points[routeStart - 1].X;
            double crtlpY2 = points[routeStart - 1].Y;

            if (routeStart <= routeEnd)
            {
              double x = points[routeStart].X;
              double y = points[routeStart].Y;
              path.CurveTo(crtlpX1, crtlpY1, crtlpX2, crtlpY2, x, y);
            }
            else
            {
              path.CurveTo(crtlpX1, crtlpY1, crtlpX2, crtlpY2, sndpX, sndpY);
              route = false;
              break;
            } //if
          } //if
        } //while

        // A contour that did not close with a curve gets a straight line back to its start.
        if (route)
          path.LineTo(sndpX, sndpY);

        // The next contour begins right after this one's end index.
        routeStart = endPtsOfContours[i] + 1;
      } //for

      // One ClosePath follows all contours, then the placeholder item is dropped.
      path.ClosePath();
      path.RemoveFirstItem();

      return path;
    } //CreateGlyphPath

  } //GlyfOutlineReader
} //Mivoza.Pdf.Render.NetStandard
