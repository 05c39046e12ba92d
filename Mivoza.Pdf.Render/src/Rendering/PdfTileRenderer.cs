/*
 * Turns a page's render list into pixels by walking its linked nodes and handing each command to
 * an IGraphicRenderer. RenderSurface draws a whole page through BeginRender, RenderNodes and
 * EndRender, while RenderTile draws one region into a caller's int array and sets up the renderer
 * itself. If no renderer has been assigned, either entry point creates a DefaultGraphicRenderer
 * and keeps it in the field. Image and mask commands scale their picture through the renderer and
 * park the result in renderingCache, which is emptied after each use unless caching was enabled.
 */
namespace Mivoza.Pdf.Rendering
{
  using System.Collections.Generic;
  using Mivoza.Pdf.Graphics;
  using Mivoza.Pdf.Rendering.Core;
  using Mivoza.Pdf.Rendering.RenderingSurfaces;
  using Mivoza.Pdf.Render.NetStandard;
  using System;
  using System.ComponentModel;
  using System.Threading;

  /// <summary>
  /// Represents PDF tiled renderer. Can be used for zoomable applications when only part of PDF document needs to be rendered.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class PdfTileRenderer
  {
    private int tileID = 0;

    /// <summary>
    /// Holds two kinds of entries: render node to scaled resource, and scaled resource to the
    /// matrix (or, for masked images, an object array) produced with it. It also serves as a lock
    /// object and is passed to the pattern calls.
    /// </summary>
    private Dictionary<object, object> renderingCache = null;

    /// <summary>
    /// When false, each image command clears the whole cache right after reading its entry, so
    /// nothing scaled is kept from one node to the next.
    /// </summary>
    private bool isRenderingCacheEnabled = false;

    /// <summary>
    /// Volatile, so a true written by CancelRendering on another thread is seen by the loop in
    /// RenderNodes; once true, it stays true for this instance.
    /// </summary>
    private volatile bool isRenderingCanceled = false;

    /// <summary>
    /// Holds the visible box as LLX, LLY, URX, URY and is refreshed by RenderTile and BeginRender.
    /// </summary>
    private double[] pageBoxBeforeClipping = null;

    /// <summary>
    /// Stays null until the GraphicRenderer setter runs or an entry point creates a default
    /// renderer.
    /// </summary>
    private IGraphicRenderer graphicRenderer = null;

    /// <summary>
    /// Initializes a new instance of the PDF tiled renderer class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PdfTileRenderer()
    {
      // Only this constructor and the flag constructor build a private cache, and caching is off
      // by default.
      this.renderingCache = new Dictionary<object, object>();
    }

    /// <summary>
    /// Initializes a new instance of the PDF tiled renderer class.
    /// </summary>
    /// <param name="enableRenderingCache">Default is false. True to enable rendering cache (rendering cache may significantly increase rendering time!).</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PdfTileRenderer(bool enableRenderingCache)
      : this()
    {
      this.isRenderingCacheEnabled = enableRenderingCache;
    }

    /// <summary>
    /// Initializes a new instance of the PDF tiled renderer class.
    /// </summary>
    /// <param name="renderingCache">Rendering cache collection.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PdfTileRenderer(Dictionary<object, object> renderingCache)
    {
      // The supplied dictionary becomes the cache and lock object directly; caching stays off, so
      // each image command still clears it.
      this.renderingCache = renderingCache;
    }

    /// <summary>
    /// Gets or sets graphic renderer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IGraphicRenderer GraphicRenderer
    {
      get
      {
        return this.graphicRenderer;
      }
      set
      {
        this.graphicRenderer = value;
      }
    }

    /// <summary>
    /// Renders page to the rendering surface.
    /// </summary>
    /// <param name="rs">Rendering surface.</param>
    /// <param name="pageImageBounds">Page image bounds in device points.</param>
    /// <param name="pageBox">Page box (mediabox or cropbox) of the page used for rendering page.</param>
    /// <param name="visibleBox">Visible box of the page (page rectangle) used for rendering page.</param>
    /// <param name="settings">Page rendering settings.</param>
    /// <param name="renderList">Render list.</param>
    /// <param name="rotation">Page rotation. 0, 90, 180 or 270.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void RenderSurface(PdfRenderingSurface rs, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox, PdfRendererSettings settings, PdfRenderList renderList, int rotation)
    {
      // The order matters: BeginRender initialises the graphic renderer, RenderNodes draws, and
      // EndRender releases it.
      this.BeginRender(rs, pageImageBounds, pageBox, visibleBox, settings, rotation);
      this.RenderNodes(renderList.Root, settings);
      this.EndRender();
    }

    /// <summary>
    /// Draws page region into provided tile.
    /// </summary>
    /// <param name="tileID">Tile ID.</param>
    /// <param name="tileSurface">Tile surface area. Contains ARGB integer values for the tile surface.</param>
    /// <param name="pageImageBounds">Page image bounds in device points.</param>
    /// <param name="pageBox">Page box (mediabox or cropbox) of the page used for rendering page.</param>
    /// <param name="pageRotation">Page rotation. 0, 90, 180 or 270.</param>
    /// <param name="visibleBox">Visible box of the page (page rectangle) used for rendering page.</param>
    /// <param name="x">Left bounds of the tile.</param>
    /// <param name="y">Top bounds of the tile.</param>
    /// <param name="width">Width of the tile.</param>
    /// <param name="height">Height of the tile.</param>
    /// <param name="scale">Scale of the rendering. For example 1.0 means 1 unit = 1 pixel.</param>    
    /// <param name="renderList">Render list.</param>
    /// <param name="threadLocalStorage">Thread local storage.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void RenderTile(int tileID, int[] tileSurface, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, int pageRotation, PdfStandardRectangle visibleBox, int x, int y, int width, int height, double scale, PdfRenderList renderList, Dictionary<object, object> threadLocalStorage)
    {
      this.tileID = tileID;

      this.pageBoxBeforeClipping = new double[] { visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY };

      new BoundingBox(x, y, x + width, y + height);

      PdfRenderingSurface surface = null;

      // Without a renderer, the tile array is wrapped in a PdfArgbIntRenderingSurface at x, y and
      // a default renderer is created. With one, that renderer builds its own surface over the
      // array, and the rotation is forced to 0 for the matrix below.
      if (this.graphicRenderer == null)
      {
        surface = new PdfArgbIntRenderingSurface(tileSurface, x, y, width, height);
        this.graphicRenderer = new DefaultGraphicRenderer(new Dictionary<object, object>());
      }
      else
      {
        surface = this.graphicRenderer.CreatePreferredSurface(tileSurface, x, y, width, height);
        pageRotation = 0;
      }

      surface.Clear(-1);

      // The matrix is built from the page box corners and the rotation chosen above.
      PdfMatrix render_matrix = this.graphicRenderer.GetRenderingMatrix(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, pageRotation);

      // Both scale factors take the same value and grid snapping is always on; the rotation given
      // here is the render list's RootRotation, not pageRotation.
      this.graphicRenderer.Init(surface, render_matrix, pageImageBounds, pageBox, renderList.RootRotation, scale, scale, true);
      // Scale is turned back into DPI, because RenderNodes divides by 72. For example, scale
      // 2.0 gives 144 DPI.
      this.RenderNodes(renderList.Root, new PdfRendererSettings(scale * 72, scale * 72));
      // Release pairs with the Init call above.
      this.graphicRenderer.Release();
    }

    /// <summary>
    /// Cancels rendering.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void CancelRendering()
    {
      // Only sets the flag; a walk in progress stops before its next node, and this call does not
      // release the renderer.
      this.isRenderingCanceled = true;
    }

    /// <summary>
    /// Clears the surface and initialises the graphic renderer for a whole-page render. EndRender
    /// must be called afterwards to release it.
    /// </summary>
    internal void BeginRender(PdfRenderingSurface rs, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox, PdfRendererSettings settings, int rotation)
    {
      this.pageBoxBeforeClipping = new double[] { visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY };

      rs.Clear(settings.BackgroundColor);

      BoundingBox surface_bounds = rs.Bounds;

      // Only when it creates the default renderer does this method move pageImageBounds to the
      // origin and give it to the surface: bounds 100,50 to 700,850 become 0,0 to 600,800. With an
      // assigned renderer, the surface keeps its own Bounds.
      if (this.graphicRenderer == null)
      {
        this.graphicRenderer = new DefaultGraphicRenderer(new Dictionary<object, object>());

        pageImageBounds.X2 = pageImageBounds.X2 - pageImageBounds.X1;
        pageImageBounds.Y2 = pageImageBounds.Y2 - pageImageBounds.Y1;
        pageImageBounds.X1 = 0;
        pageImageBounds.Y1 = 0;

        rs.Bounds = pageImageBounds;
      }

      PdfMatrix render_matrix = this.graphicRenderer.GetRenderingMatrix(pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, rotation);

      // DPI divided by 72 gives the device scale per PDF unit, so 144 DPI gives 2.0; rectangle
      // snapping here follows the settings.
      this.graphicRenderer.Init(rs, render_matrix, pageImageBounds, pageBox, rotation, settings.DpiX / 72, settings.DpiY / 72, settings.SnapRectanglesToGrid);
    }

    internal void EndRender()
    {
      // Must follow BeginRender; it leaves graphicRenderer set, so the same renderer serves later
      // calls.
      this.graphicRenderer.Release();
    }

    /// <summary>
    /// Walks from renderNode through Next until it reaches null or sees cancellation; commands not
    /// listed in the switch are passed over.
    /// </summary>
    internal void RenderNodes(PdfRenderNode renderNode, PdfRendererSettings settings)
    {
      PdfMatrix display_matrix;
      PdfMatrix image_matrix = null;
      PdfMatrix imageMask_matrix = null;

      double xScale = settings.DpiX / 72;
      double yScale = settings.DpiY / 72;

      object displayItemResource;
      object displayItemResource_ClipImageMask1;

      while (renderNode != null)
      {
        if (this.isRenderingCanceled)
        {
          break;
        }

        // Each node gets a new matrix built from its RenderingMatrix and then scaled, with M11,
        // M12 and TX multiplied by xScale and M21, M22 and TY by yScale. With xScale 2, an M11 of
        // 1 and a TX of 10 become 2 and 20.
        display_matrix = new PdfMatrix(renderNode.RenderingMatrix);

        display_matrix.M11 *= xScale;
        display_matrix.M12 *= xScale;
        display_matrix.M21 *= yScale;
        display_matrix.M22 *= yScale;
        display_matrix.TX *= xScale;
        display_matrix.TY *= yScale;

        switch (renderNode.Command)
        {
          case PdfRenderCommand.SaveGraphicsState:
            this.graphicRenderer.SaveGraphicsState(renderNode, display_matrix);
            break;
          case PdfRenderCommand.RestoreGraphicsState:
            this.graphicRenderer.RestoreGraphicsState(renderNode, display_matrix);
            break;
          case PdfRenderCommand.SetBlendMode:
            this.graphicRenderer.SetBlendMode(renderNode);
            break;
          case PdfRenderCommand.StrokePath:
            // Flag bit 1 marks a text path, which RenderText controls; other paths follow
            // RenderGraphics. A skipped node must advance itself before continue, because continue
            // jumps past the advance at the bottom of the loop.
            if ((renderNode.Flags & 1) == 1)
            {
              if (settings.RenderText == false)
              {
                renderNode = renderNode.Next;
                continue;
              }
            }
            else
            {
              if (settings.RenderGraphics == false)
              {
                renderNode = renderNode.Next;
                continue;
              }
            }
            this.graphicRenderer.StrokePath(renderNode, display_matrix);
            break;
          case PdfRenderCommand.FillPath:
            // Uses the same text-or-graphics test as StrokePath.
            if ((renderNode.Flags & 1) == 1)
            {
              if (settings.RenderText == false)
              {
                renderNode = renderNode.Next;
                continue;
              }
            }
            else
            {
              if (settings.RenderGraphics == false)
              {
                renderNode = renderNode.Next;
                continue;
              }
            }
            this.graphicRenderer.FillPath(renderNode, display_matrix);
            break;
          case PdfRenderCommand.ClipPath:
            // ClipPath and ClipStrokePath build up the clip, and EndClip applies it.
            this.graphicRenderer.ClipPath(renderNode, display_matrix);
            break;
          case PdfRenderCommand.ClipStrokePath:
            this.graphicRenderer.ClipStrokePath(renderNode, display_matrix);
            break;
          case PdfRenderCommand.EndClip:
            this.graphicRenderer.ApplyClipPath();
            break;
          case PdfRenderCommand.FillShading:
            if (settings.RenderGraphics == false)
            {
              renderNode = renderNode.Next;
              continue;
            }
            this.graphicRenderer.FillShading(renderNode, display_matrix);
            break;
          case PdfRenderCommand.FillImage:
            if (settings.RenderImages == false)
            {
              renderNode = renderNode.Next;
              continue;
            }
            displayItemResource = null;
            // The lock on the node stops two threads from scaling the same image at once. The lock
            // on the cache keeps every lookup, insert and clear of a shared cache together.
            lock (renderNode)
            lock (this.renderingCache)
            {
              // On a miss, the image is scaled once and stored twice: node to scaled image, and
              // scaled image to image_matrix, which starts from display_matrix and is handed to
              // ScaleImage. On a hit, both come back from the cache.
              if (this.renderingCache.TryGetValue(renderNode, out displayItemResource) == false)
              {
                image_matrix = new PdfMatrix(display_matrix);

                displayItemResource = this.GraphicRenderer.ScaleImage(renderNode, display_matrix, image_matrix);

                lock (this.renderingCache)
                {
                  this.renderingCache[renderNode] = displayItemResource;
                  this.renderingCache[displayItemResource] = image_matrix;
                }
              }

              // This read happens before the clear below, so the matrix is kept even when caching
              // is off.
              image_matrix = (PdfMatrix)this.renderingCache[displayItemResource];

              if (this.isRenderingCacheEnabled == false)
              {
                // Clearing drops every entry, including those of other nodes, not only this one.
                this.renderingCache.Clear();
              }

              // PrepareImage runs while both locks are held; drawing happens after they are
              // released.
              this.GraphicRenderer.PrepareImage((GraphicImage)displayItemResource);
            }

            this.graphicRenderer.RenderImage(renderNode, (GraphicImage)displayItemResource, display_matrix, image_matrix);
            break;
          case PdfRenderCommand.ClipImageMask:
            // ClipImageMask has no RenderImages check, so it runs even when images are off.
            // Otherwise it follows the FillImage cache steps with ScaleClipImageMask and makes no
            // PrepareImage call.
            displayItemResource = null;
            lock (renderNode)
            lock (this.renderingCache)
            {
              if (this.renderingCache.TryGetValue(renderNode, out displayItemResource) == false)
              {
                image_matrix = new PdfMatrix(display_matrix);

                displayItemResource = this.GraphicRenderer.ScaleClipImageMask(renderNode, display_matrix, image_matrix);

                lock (this.renderingCache)
                {
                  this.renderingCache[renderNode] = displayItemResource;
                  this.renderingCache[displayItemResource] = image_matrix;
                }
              }

              image_matrix = (PdfMatrix)this.renderingCache[displayItemResource];

              if (this.isRenderingCacheEnabled == false)
              {
                this.renderingCache.Clear();
              }
            }

            this.graphicRenderer.RenderClipImageMask(renderNode, (GraphicImage)displayItemResource, display_matrix, image_matrix);
            break;
          case PdfRenderCommand.FillImageWithMask:
            if (settings.RenderImages == false)
            {
              renderNode = renderNode.Next;
              continue;
            }
            displayItemResource = null;
            displayItemResource_ClipImageMask1 = null;
            lock (renderNode)
            lock (this.renderingCache)
            {
              if (this.renderingCache.TryGetValue(renderNode, out displayItemResource) == false)
              {
                // DisplayItem must be an object array with the image at index 0 and the mask at
                // index 1. Each is wrapped in a copy of the node with its command changed, so the
                // scaling calls see an ordinary FillImage or ClipImageMask node.
                object[] displayItemResources = renderNode.DisplayItem as object[];

                GraphicImage image = displayItemResources[0] as GraphicImage;
                GraphicImage mask = displayItemResources[1] as GraphicImage;

                image_matrix = new PdfMatrix(display_matrix);

                PdfRenderNode render_node_image = new PdfRenderNode(renderNode);
                render_node_image.Command = PdfRenderCommand.FillImage;
                render_node_image.DisplayItem = image;

                displayItemResource = this.GraphicRenderer.ScaleImage(render_node_image, display_matrix, image_matrix);

                // The mask gets its own matrix, which also starts from display_matrix.
                imageMask_matrix = new PdfMatrix(display_matrix);

                PdfRenderNode render_node_clip_image_mask = new PdfRenderNode(renderNode);
                render_node_clip_image_mask.Command = PdfRenderCommand.ClipImageMask;
                render_node_clip_image_mask.DisplayItem = mask;

                displayItemResource_ClipImageMask1 = this.GraphicRenderer.ScaleClipImageMask(render_node_clip_image_mask, display_matrix, imageMask_matrix);

                lock (this.renderingCache)
                {
                  this.renderingCache[renderNode] = displayItemResource;
                  // Under the scaled image key, the cache keeps the image matrix, the mask matrix
                  // and the scaled mask in that order, and the lines below unpack them by index.
                  this.renderingCache[displayItemResource] = new object[] { image_matrix, imageMask_matrix, displayItemResource_ClipImageMask1 };
                }
              }

              object[] fillImageWithMaskItemResources = (object[])this.renderingCache[displayItemResource];

              image_matrix = (PdfMatrix)fillImageWithMaskItemResources[0];
              imageMask_matrix = (PdfMatrix)fillImageWithMaskItemResources[1];
              displayItemResource_ClipImageMask1 = fillImageWithMaskItemResources[2];

              if (this.isRenderingCacheEnabled == false)
              {
                this.renderingCache.Clear();
              }

              this.GraphicRenderer.PrepareImage((GraphicImage)displayItemResource);
            }

            this.graphicRenderer.RenderImageWithMask(renderNode, (GraphicImage)displayItemResource, (GraphicImage)displayItemResource_ClipImageMask1, display_matrix, image_matrix, imageMask_matrix);
            break;
          case PdfRenderCommand.FillImageMask:
            if (settings.RenderImages == false)
            {
              renderNode = renderNode.Next;
              continue;
            }
            // Follows the same cache steps as FillImage, using ScaleImageMask and making no
            // PrepareImage call.
            displayItemResource = null;
            lock (renderNode)
            lock (this.renderingCache)
            {
              if (this.renderingCache.TryGetValue(renderNode, out displayItemResource) == false)
              {
                image_matrix = new PdfMatrix(display_matrix);

                displayItemResource = this.GraphicRenderer.ScaleImageMask(renderNode, display_matrix, image_matrix);

                lock (this.renderingCache)
                {
                  this.renderingCache[renderNode] = displayItemResource;
                  this.renderingCache[displayItemResource] = image_matrix;
                }
              }

              image_matrix = (PdfMatrix)this.renderingCache[displayItemResource];

              if (this.isRenderingCacheEnabled == false)
              {
                this.renderingCache.Clear();
              }
            }

            this.graphicRenderer.RenderImageMask(renderNode, (GraphicImage)displayItemResource, display_matrix, image_matrix);
            break;
          case PdfRenderCommand.BeginPatternTile:
            this.graphicRenderer.BeginPatternTile(renderNode, display_matrix);
            break;
          case PdfRenderCommand.EndPatternTile:
            // The cache is locked while EndPatternTile receives it.
            lock (this.renderingCache)
              this.graphicRenderer.EndPatternTile(renderNode, this.renderingCache);
            break;
          case PdfRenderCommand.RenderPattern:
            this.graphicRenderer.RenderPattern(renderNode, display_matrix, this.renderingCache);
            break;
          case PdfRenderCommand.BeginSoftMask:
            // The soft-mask, transparency-group, group and Type 3 glyph starts receive the scale
            // factors rather than the node's scaled matrix.
            this.graphicRenderer.BeginSoftMask(renderNode, xScale, yScale);
            break;
          case PdfRenderCommand.EndSoftMask:
            this.graphicRenderer.EndSoftMask(renderNode);
            break;
          case PdfRenderCommand.SetSoftMask:
            this.graphicRenderer.SetSoftMask(renderNode);
            break;
          case PdfRenderCommand.BeginTransparencyGroup:
            this.graphicRenderer.BeginTransparencyGroup(renderNode, xScale, yScale);
            break;
          case PdfRenderCommand.EndTransparencyGroup:
            this.graphicRenderer.EndTransparencyGroup(renderNode);
            break;
          case PdfRenderCommand.BeginGroup:
            this.graphicRenderer.BeginGroup(renderNode, xScale, yScale);
            break;
          case PdfRenderCommand.EndGroup:
            // EndGroup takes the node's SoftMask and BlendMode instead of the node itself.
            this.graphicRenderer.EndGroup(renderNode.SoftMask, renderNode.BlendMode);
            break;
          case PdfRenderCommand.BeginType3Glyph:
            int value = this.graphicRenderer.BeginType3Glyph(renderNode, xScale, yScale);

            break;
          case PdfRenderCommand.EndType3Glyph:
            this.graphicRenderer.EndType3Glyph(renderNode);
            break;
          case PdfRenderCommand.RenderType3Text:
            this.graphicRenderer.RenderType3Text(renderNode, display_matrix);
            break;
        }

        // This is the normal advance; skipped nodes advance earlier, before their continue.
        renderNode = renderNode.Next;
      }
    }
  }
}
