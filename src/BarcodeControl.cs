/*
 * Base for one-dimensional barcode controls, built on the content and visual cache split of
 * ContentCacheControl. Barcode-data properties in subclasses go through OnBarcodeValueChanged to a
 * full rebuild, where UpdateContentCache hands off to the subclass's UpdateBarcodeCache before the
 * visual cache is redrawn. Colors and content alignment redraw only the visual layer, while
 * resizing or reparenting forces a full rebuild. Subclasses supply Valid, UpdateBarcodeCache and
 * UpdateVisualCache, and may raise BarcodeResultChanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 一维条码的基类。
    /// </summary>
    public abstract class BarcodeControl : ContentCacheControl
    {
        #region 继承属性

        /// <summary>
        /// 标识 LightColor 依赖属性。
        /// </summary>
        public static readonly DependencyProperty LightColorProperty;
        /// <summary>
        /// 标识 DarkColor 依赖属性。
        /// </summary>
        public static readonly DependencyProperty DarkColorProperty;

        /// <summary>
        /// 生成的显示位图的浅色（背景色），缺省为白色。
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)
        , Category("Barcode Visual"), Description("生成的显示位图的浅色（背景色），缺省为白色。")]
        public Color LightColor { get { return (Color)GetValue(LightColorProperty); } set { SetValue(LightColorProperty, value); } }

        /// <summary>
        /// 生成的显示位图的深色（前景色），缺省是黑色。
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)
        , Category("Barcode Visual"), Description("生成的显示位图的深色（前景色），缺省是黑色。")]
        public Color DarkColor { get { return (Color)GetValue(DarkColorProperty); } set { SetValue(DarkColorProperty, value); } }


        /// <summary>
        /// 条码数据是否可用，条码数据有可能不可用，如输入不正确等。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract bool Valid { get; }
        #endregion

        #region 事件

        /// <summary>
        /// 当条码可用性改变时激发
        /// <para>当条码数据不可用时（Valid等于false）,条码输出图像会发生变化时会触发此事件，
        /// 一般是用于在条码不可用时显示提示图片，此情况下条码位图有效性为断。</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event EventHandler BarcodeResultChanged;
        /// <summary>
        /// 响应条码可用性改变
        /// </summary>
        /// <param name="sender"></param>
        public void OnBarcodeResultChanged(object sender)
        {
            // Raises the event with the given sender rather than this control, and with empty
            // arguments; with no subscribers nothing happens.
            if (BarcodeResultChanged != null)
                BarcodeResultChanged(sender, EventArgs.Empty);
        }
        #endregion

        #region 方法

        /// <summary>
        /// 重新生成条码数据。
        /// </summary>
        public abstract void UpdateBarcodeCache();
        /// <summary>
        /// 清除条码缓存，同时重新绘图。
        /// </summary>
        public override void UpdateContentCache()
        {
            // For barcodes the content cache is the encoded barcode data, so the whole content
            // step is the subclass's UpdateBarcodeCache; the visual step follows separately in
            // UpdateContentAndVisualCache.
            UpdateBarcodeCache();
        }

        /// <summary>
        /// 条形码属性值改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static void OnBarcodeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BarcodeControl).UpdateContentAndVisualCache();
        }

        #endregion

        /// <summary>
        /// 构造函数。用于提供默认的附加属性。
        /// </summary>
        static BarcodeControl()
        {
            // The name OnVisualValueChanged resolves here to ContentCacheControl's hiding version,
            // so a color change only rebuilds the visual cache and redraws, and does nothing while
            // the control is locked or frozen.
            LightColorProperty = DependencyProperty.Register(
                "LightColor", typeof(Color), typeof(BarcodeControl),
                new UIPropertyMetadata(Colors.White, OnVisualValueChanged));

            DarkColorProperty = DependencyProperty.Register(
                "DarkColor", typeof(Color), typeof(BarcodeControl),
                new UIPropertyMetadata(Colors.Black, OnVisualValueChanged));


            // Makes the control look up its default theme style under the BarcodeControl type key.
            DefaultStyleKeyProperty.OverrideMetadata(
                   typeof(BarcodeControl), new FrameworkPropertyMetadata(typeof(BarcodeControl)));

            // Content alignment defaults to Center on both axes; it feeds GetHorizontalAlignOffset
            // and GetVerticalAlignOffset, so a change needs only a visual refresh.
            HorizontalContentAlignmentProperty.OverrideMetadata(
                    typeof(BarcodeControl),
                    new FrameworkPropertyMetadata(HorizontalAlignment.Center, OnVisualValueChanged));

            VerticalContentAlignmentProperty.OverrideMetadata(
                    typeof(BarcodeControl),
                    new FrameworkPropertyMetadata(VerticalAlignment.Center, OnVisualValueChanged));
        }

        #region 控件变化的响应事件

        /// <summary>
        /// 控件大小发生变化。
        /// </summary>
        /// <param name="info"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
            // Size changes rebuild both caches, since the area used by the alignment offsets and
            // pixel conversions follows ActualWidth and ActualHeight; while locked the rebuild is
            // skipped.
            base.OnRenderSizeChanged(info);
            UpdateContentAndVisualCache();
        }

        /// <summary>
        /// 父元素发生变化时。
        /// </summary>
        /// <param name="oldParent"></param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            UpdateContentAndVisualCache();
        }

        #endregion
    }
}
