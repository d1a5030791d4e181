/*
 * Base for print-oriented controls that draw on whole device pixels of a target resolution. The
 * assigned PixelAlignScaler supplies that resolution; the control subscribes to the scaler's
 * change notifications and turns each into a call to the virtual OnControlScalerChanged.
 * Resolution and GetPixelAlignHelper expose the resolution for pixel conversions, while the two
 * alignment methods place a requested content size inside the control's actual size. Static
 * metadata turns on device-pixel snapping and aliased edges for derived controls.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 用于像素对齐打印的控件类，所有用于打印的控件应从本类派生。
    /// </summary>
    public abstract class PixelAlignControl : Control
    {
        #region 属性

        /// <summary>
        /// 标识 PixelAlignControl 的 PixelAlignScaler 依赖属性。
        /// </summary>
        public static readonly DependencyProperty PixelAlignScalerProperty;

        /// <summary>
        /// 对象所应用的目标设备的分辨率。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced),
            Description("对象所应用的目标设备的分辨率。")]
        public PixelAlignScaler PixelAlignScaler
        {
            get { return (PixelAlignScaler)GetValue(PixelAlignScalerProperty); }
            // A null assignment is stored as the shared Default scaler, so the property never
            // holds null through this setter.
            set { SetValue(PixelAlignScalerProperty, value ?? PixelAlignScaler.Default); }
        }

        /// <summary>
        /// PixelAlignScaler 改变时调用。
        /// </summary>
        /// <param name="d">依赖对象。</param>
        /// <param name="e">事件参数，新旧比例器。</param>
        protected static void OnPixelAlignScalerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as PixelAlignControl;
            // Compares by reference: only non-default scalers are unsubscribed or subscribed, so
            // the old scaler stops notifying this control before the new one starts.
            if (e.OldValue != PixelAlignScaler.Default)
                (e.OldValue as PixelAlignScaler).RemovePropertyChangedHandler(c.PixelAlignScaler_PropertyChanged);
            if (e.NewValue != PixelAlignScaler.Default)
                (e.NewValue as PixelAlignScaler).AddPropertyChangedHandler(c.PixelAlignScaler_PropertyChanged);
            // Reports the replacement as a change with no property name so derived controls
            // rebuild for the new resolution at once.
            c.PixelAlignScaler_PropertyChanged(c, null);
        }

        /// <summary>
        /// 用于响应比例器属性改变事件，调用虚拟的方法。
        /// </summary>
        /// <param name="sender">发送者。</param>
        /// <param name="e">事件参数。</param>
        protected void PixelAlignScaler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument, as passed right after a scaler swap, becomes an empty property
            // name.
            OnControlScalerChanged(e == null ? string.Empty : e.PropertyName);
        }

        /// <summary>
        /// 用于响应比例器参数改变事件。
        /// </summary>
        /// <param name="propertyName">属性名称。</param>
        protected virtual void OnControlScalerChanged(string propertyName)
        {

        }

        /// <summary>
        /// 得到对象的真实目标设备分辨率。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("得到对象的真实目标设备分辨率。")]
        public Size Resolution { get { return PixelAlignScaler.GetVisualResolution(this); } }

        #endregion

        #region 方法

        /// <summary>
        /// 像素打印辅助类
        /// </summary>
        /// <returns></returns>
        public PixelAlignHelper GetPixelAlignHelper() { return new PixelAlignHelper(this); }

        /// <summary>
        /// 得到水平方向的偏移。
        /// </summary>
        /// <param name="width">要求的宽度，如果大于实际宽度则调整的实际宽度。</param>
        /// <returns></returns>
        public double GetHorizontalAlignOffset(ref double width)
        {
            double offset = 0d;
            // The width is clamped first, so the offset is never negative; for ActualWidth 200 and
            // a requested 150, Center gives 25 and Right gives 50.
            if (width > ActualWidth)
                width = ActualWidth;

            switch (HorizontalContentAlignment)
            {
                case HorizontalAlignment.Left:
                    break;
                case HorizontalAlignment.Center:
                    offset = (ActualWidth - width) / 2;
                    break;
                case HorizontalAlignment.Right:
                    offset = (ActualWidth - width);
                    break;
                case HorizontalAlignment.Stretch:
                    // Stretch widens the content to the whole control through the ref parameter
                    // and keeps offset 0; Left also keeps offset 0.
                    width = ActualWidth;
                    break;
            }
            return offset;
        }

        /// <summary>
        /// 得到垂直方向的偏移。
        /// </summary>
        /// <param name="height">要求的高度，如果大于实际高度则调整的实际高度。</param>
        /// <returns></returns>
        public double GetVerticalAlignOffset(ref double height)
        {
            double offset = 0d;
            // Same rules vertically: for ActualHeight 80 and a requested 100, the height becomes
            // 80 and every alignment yields offset 0.
            if (height > ActualHeight)
                height = ActualHeight;

            switch (VerticalContentAlignment)
            {
                case VerticalAlignment.Top:
                    break;
                case VerticalAlignment.Center:
                    offset = (ActualHeight - height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    offset = (ActualHeight - height);
                    break;
                case VerticalAlignment.Stretch:
                    height = ActualHeight;
                    break;
            }
            return offset;
        }

        #endregion

        #region 构造函数

        static PixelAlignControl()
        {
            PixelAlignScalerProperty = DependencyProperty.Register(
                "PixelAlignScaler", typeof(PixelAlignScaler), typeof(PixelAlignControl),
                new UIPropertyMetadata(PixelAlignScaler.Default, OnPixelAlignScalerChanged));

            // Defaults for each derived control: snap to device pixels, no layout rounding, zero
            // margin and aliased edges, so shapes are drawn without anti-aliasing.
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(PixelAlignControl), new FrameworkPropertyMetadata(true));
            UseLayoutRoundingProperty.OverrideMetadata(typeof(PixelAlignControl), new FrameworkPropertyMetadata(false));
            MarginProperty.OverrideMetadata(typeof(PixelAlignControl), new FrameworkPropertyMetadata(new Thickness(0)));
            RenderOptions.EdgeModeProperty.OverrideMetadata(typeof(PixelAlignControl),
                new FrameworkPropertyMetadata(EdgeMode.Aliased));
        }

        /// <summary>
        /// 当控件属性值变动时需要调用。
        /// </summary>
        /// <param name="d">依赖对象。</param>
        /// <param name="e">附加参数。</param>
        protected static void OnVisualValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PixelAlignControl).InvalidateVisual();
        }

        /// <summary>
        /// 像素对齐控件重绘函数。
        /// </summary>
        /// <param name="drawingContext">绘图上下文。</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Filling the whole area with a transparent brush makes every point of the control
            // hit-testable even where derived drawing leaves gaps.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            base.OnRender(drawingContext);
        }

        #endregion
    }
}
