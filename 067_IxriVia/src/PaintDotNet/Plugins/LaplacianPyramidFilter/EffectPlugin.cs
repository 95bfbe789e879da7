/*
 * Paint.NET effect that runs a Laplacian filter operation, then contrast and saturation
 * adjustments, over the whole source image and displays the result. OnSetRenderInfo copies each
 * dialog setting into the operations and sets a dirty flag when any of them changes. It converts
 * the source into a planar bitmap with gamma 2.2 only when the source bitmap object changes.
 * OnRender recomputes the chain when the flag is set or no result exists yet, caches it as a
 * Surface, and copies requested rectangles from it with the source's alpha. Both methods lock on
 * the filter operation because they share these fields.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using static PaintDotNet.UnaryPixelOps;
using IxriVia.ImageProcessing;
using IxriVia.ImageProcessing.Operations;

#endregion

namespace IxriVia.PaintDotNet.Plugins.LaplacianPyramidFilter
{
    public class EffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Registers the name, icon and Photo submenu; Configurable makes Paint.NET show the
        /// settings dialog.
        /// </summary>
        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// These keys tie each property created below to its dialog label and to the value read
        /// back in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Threshold,
            Alpha,
            Beta,
            LocalMinMaxFilter,
            OutlierReduction,
            ExtraContrast,
            ColorSaturation,
            ShowOriginal
        }

        /// <summary>
        /// This object also serves as the lock shared by OnSetRenderInfo and OnRender.
        /// </summary>
        LaplacianFilterOperation _operation = new LaplacianFilterOperation();
        ContrastOperation _contrastOp = new ContrastOperation();
        SaturationOperation _saturationOp = new SaturationOperation();

        /// <summary>
        /// Toggling this never sets _paramsChanged, so switching the preview keeps the cached
        /// result.
        /// </summary>
        bool _showOriginal;
        Bitmap _srcBitmap;
        /// <summary>
        /// The filtered image as last computed; OnRender copies it into the rectangles it is given.
        /// </summary>
        Surface _result;
        /// <summary>
        /// Set whenever a setting or the source changes; cleared after OnRender rebuilds _result.
        /// </summary>
        bool _paramsChanged;

        public static string StaticName
        {
            get { return "Laplacian pyramid filter"; }
        }

        public static Bitmap StaticIcon
        {
            get { return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png"); }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Photo; }
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new DoubleProperty(PropertyNames.Threshold, 0.2, -1.0, 2.0));
            props.Add(new DoubleProperty(PropertyNames.Alpha, 1.0, 0.0, 4.0));
            props.Add(new DoubleProperty(PropertyNames.Beta, 0.5, 0.0, 2.0));
            // Of the 1 to 400 range, the top end is treated as unbounded in OnSetRenderInfo.
            props.Add(new DoubleProperty(PropertyNames.LocalMinMaxFilter, 400, 1, 400));
            props.Add(new DoubleProperty(PropertyNames.OutlierReduction, 10.0, 0, 50));
            props.Add(new DoubleProperty(PropertyNames.ExtraContrast, 0.0, 0.0, 1.0));
            props.Add(new DoubleProperty(PropertyNames.ColorSaturation, 1.0, 0.0, 2.0));
            props.Add(new BooleanProperty(PropertyNames.ShowOriginal, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Threshold, ControlInfoPropertyNames.DisplayName, "Tone map detail threshold");
            configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Detail handling: (<1 to enhance, >1 to smooth)");
            configUI.SetPropertyControlValue(PropertyNames.Beta, ControlInfoPropertyNames.DisplayName, "Tone manipulation: (<1 to compress dynamic range)");
            configUI.SetPropertyControlValue(PropertyNames.LocalMinMaxFilter, ControlInfoPropertyNames.DisplayName, "Local contrast filter size: (Decrease to localize histogram stretch)");
            configUI.SetPropertyControlValue(PropertyNames.OutlierReduction, ControlInfoPropertyNames.DisplayName, "Outlier reduction (decreases noise sensivity)");
            configUI.SetPropertyControlValue(PropertyNames.ExtraContrast, ControlInfoPropertyNames.DisplayName, "Extra contrast");
            configUI.SetPropertyControlValue(PropertyNames.ColorSaturation, ControlInfoPropertyNames.DisplayName, "Color saturation");
            configUI.SetPropertyControlValue(PropertyNames.ShowOriginal, ControlInfoPropertyNames.DisplayName, "Preview");
            configUI.SetPropertyControlValue(PropertyNames.ShowOriginal, ControlInfoPropertyNames.ButtonText, "Show original");
            return configUI;
        }

        protected override void OnSetRenderInfo(
            PropertyBasedEffectConfigToken newToken, 
            RenderArgs dstArgs, 
            RenderArgs srcArgs)
        {
            lock (_operation)
            {
                // This is a reference comparison: conversion and SourceChanged run only when a
                // different bitmap object arrives, not when pixels of the same object change.
                if((object)SrcArgs.Bitmap != (object)_srcBitmap)
                {
                    _srcBitmap = SrcArgs.Bitmap;
                    _operation.SrcBitmap = new PlanarBitmap();
                    _operation.SrcBitmap.Gamma = 2.2f;
                    _operation.SrcBitmap.Assign(_srcBitmap);
                    _operation.SourceChanged();
                    _paramsChanged = true;
                }

                // DstBitmap is created once and then reused; the contrast and saturation steps
                // also work on this bitmap.
                if (_operation.DstBitmap == null)
                {
                    _operation.DstBitmap = new PlanarBitmap();
                }

                // Each setting follows the same pattern: store it and mark the result dirty only
                // when the value differs, so reopening the dialog with unchanged values does not
                // force a recompute.
                float threshold = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.Threshold).Value;
                if (threshold != _operation.Threshold)
                {
                    _operation.Threshold = threshold;
                    _paramsChanged = true;
                }

                // A slider value of 0 is raised to 1e-5 before it reaches the operation.
                float alpha = Math.Max(1e-5f, (float)newToken.GetProperty<DoubleProperty>(PropertyNames.Alpha).Value);
                if (alpha != _operation.Alpha)
                {
                    _operation.Alpha = alpha;
                    _paramsChanged = true;
                }

                float beta = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.Beta).Value;
                if (beta != _operation.Beta)
                {
                    _operation.Beta = beta;
                    _paramsChanged = true;
                }

                float filter = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.LocalMinMaxFilter).Value;
                // Values at the slider's maximum (≥ 399.99, e.g. 400) are passed to the operation
                // as infinity.
                if (filter >= 399.99)
                {
                    filter = float.PositiveInfinity;
                }
                if (filter != _operation.LocalMinMaxFilterSize)
                {
                    _operation.LocalMinMaxFilterSize = filter;
                    _paramsChanged = true;
                }

                float reduction = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.OutlierReduction).Value;
                if (reduction != _operation.OutlierReductionFilterSize)
                {
                    _operation.OutlierReductionFilterSize = reduction;
                    _paramsChanged = true;
                }

                float contrast = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.ExtraContrast).Value;
                if (contrast != _contrastOp.Contrast)
                {
                    _contrastOp.Contrast = contrast;
                    _paramsChanged = true;
                }

                float saturation = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.ColorSaturation).Value;
                if (saturation != _saturationOp.Vibrance)
                {
                    _saturationOp.Vibrance = saturation;
                    _paramsChanged = true;
                }

                this._showOriginal = newToken.GetProperty<BooleanProperty>(PropertyNames.ShowOriginal).Value;
            }
            // The base call runs only after the settings have been stored.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// The whole image is filtered once per change of source or setting (the first band to be
        /// rendered does it); each band then copies its part of the result, with the source's
        /// alpha. "Show original" copies the source.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (_showOriginal)
            {
                // Copies the source rectangles through the identity pixel op, skipping the filter
                // and leaving the cache untouched.
                Nop.Apply(DstArgs.Surface, SrcArgs.Surface, rois, startIndex, length);
                return;
            }

            Surface result;
            lock (_operation)
            {
                // Only the first band to arrive after a change pays for the full-image filter;
                // later bands find _paramsChanged false and reuse _result.
                if (_paramsChanged || _result == null)
                {
                    _operation.Apply();
                    // Contrast and saturation are pointed at the Laplacian output bitmap and
                    // applied in turn; saturation is also told its source changed before it runs.
                    _contrastOp.DstBitmap = _operation.DstBitmap;
                    _contrastOp.Apply();
                    _saturationOp.DstBitmap = _operation.DstBitmap;
                    _saturationOp.SourceChanged();
                    _saturationOp.Apply();
                    // The filtered planes are rendered into a temporary bitmap, which is disposed
                    // once its pixels are in the cached Surface.
                    using (Bitmap bitmap = _operation.DstBitmap.GetBitmap())
                    {
                        _result = Surface.CopyFromBitmap(bitmap);
                    }
                    _paramsChanged = false;
                }
                // The reference is taken under the lock so the per-pixel copy below can run
                // without holding it.
                result = _result;
            }

            // Only rectangles startIndex through startIndex + length - 1 belong to this call. Each
            // pixel takes the filtered colour but keeps the source alpha, so transparency is
            // preserved.
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle rect = rois[i];
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        ColorBgra color = result[x, y];
                        color.A = SrcArgs.Surface[x, y].A;
                        DstArgs.Surface[x, y] = color;
                    }
                }
            }
        }

        /// <summary>
        /// Identity pixel op used by the show-original path.
        /// </summary>
        Identity Nop = new Identity();
    }
}
