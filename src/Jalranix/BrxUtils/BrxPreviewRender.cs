/*
 * Produces preview bitmaps for model elements through a lazily created singleton, whose geometry
 * options are built once from the current application context. Each bitmap-returning Render
 * overload first copies the detail level from the body manager's shared geometry options into that
 * private options object. It then gives the caller a new 128 by 128 bitmap through the ref
 * parameter and sets up a Graphics surface over it for high-quality compositing, interpolation and
 * smoothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUtils
{
    public class BrxPreviewRender : IDisposable
    {
        private Options m_geometryOptions;
        /// <summary>
        /// Created on the first call to instance(); the constructor reads the current context's
        /// application, so that first call depends on the context being available.
        /// </summary>
        private static BrxPreviewRender m_render = null;

        public BrxPreviewRender()
        {
            m_geometryOptions = BrxContext.currentContext().application().Create.NewGeometryOptions();
        }

        public static BrxPreviewRender instance()
        {
            if (m_render == null)
                m_render = new BrxPreviewRender();

            return m_render;
        }

        /// <summary>
        /// Integer-id overload: wraps the value in an ElementId and otherwise follows the same
        /// steps as the ElementId overload.
        /// </summary>
        public bool Render(int elID, ref Bitmap? bitmap)
        {
            Bitmap? image = null;
            BrxElementId.getElement(new ElementId(elID));

            Options option = BrxBodyManager.instance().getGeometryOptions();
            // Keeps the detail level in step with the body manager's options, so a later change
            // there is picked up on the next render rather than only at construction.
            m_geometryOptions.DetailLevel = option.DetailLevel;

            // The ref argument is overwritten with a new bitmap, so any bitmap the caller passed
            // in is replaced rather than drawn onto.
            bitmap = new Bitmap(128, 128);
            Graphics? graph = Graphics.FromImage(bitmap);
            graph.CompositingQuality = CompositingQuality.HighQuality;
            graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graph.SmoothingMode = SmoothingMode.HighQuality;
            if (image != null)
                graph.DrawImage(image, -1, -1, bitmap.Width + 1, bitmap.Height + 1);
            return true;
        }

        public bool Render(ElementId elID, ref Bitmap? bitmap)
        {
            Bitmap? image = null;
            BrxElementId.getElement(elID);

            Options option = BrxBodyManager.instance().getGeometryOptions();
            m_geometryOptions.DetailLevel = option.DetailLevel;

            bitmap = new Bitmap(128, 128);
            Graphics? graph = Graphics.FromImage(bitmap);
            graph.CompositingQuality = CompositingQuality.HighQuality;
            graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graph.SmoothingMode = SmoothingMode.HighQuality;
            if (image != null)
                graph.DrawImage(image, -1, -1, bitmap.Width + 1, bitmap.Height + 1);
            return true;
        }

        public bool Render(Element el, ref Bitmap? bitmap)
        {
            Bitmap? image = null;
            Options option = BrxBodyManager.instance().getGeometryOptions();
            m_geometryOptions.DetailLevel = option.DetailLevel;

            bitmap = new Bitmap(128, 128);
            Graphics graph = Graphics.FromImage(bitmap);
            graph.CompositingQuality = CompositingQuality.HighQuality;
            graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graph.SmoothingMode = SmoothingMode.HighQuality;
            if (image != null)
                graph.DrawImage(image, -1, -1, bitmap.Width + 1, bitmap.Height + 1);

            return true;
        }

        public bool Render(Element el, Options opt, string sFileName)
        {
            return false;
        }

        /// <summary>
        /// Works through the static singleton rather than this object, and the static reference is
        /// left in place after disposal.
        /// </summary>
        public void Release()
        {
            m_render?.Dispose();
        }

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
