/*
 * Defines an example barcode control that draws a string of '1' and '0' as dark and light bars,
 * plus a program that shows it in a window. UpdateBarcodeCache checks the pattern and sizes every
 * module to a whole number of device pixels, storing the modules, module width and total size in
 * fields. UpdateVisualCache builds a DrawingGroup from those fields, so it reflects whatever
 * UpdateBarcodeCache last stored. OnRender then shifts that drawing by the alignment offsets.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Milelix.PixelAlignControl.Example
{
    /// <summary>
    /// 示例条码控件：按 '1'（深色模块）与 '0'（浅色模块）组成的字符串画条。
    /// </summary>
    public class BarPatternControl : BarcodeControl
    {
        /// <summary>
        /// 标识 Pattern 依赖属性。
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern", typeof(string), typeof(BarPatternControl),
            new UIPropertyMetadata(string.Empty, OnBarcodeValueChanged));

        /// <summary>
        /// 条的图案，只含 '1' 与 '0'。
        /// </summary>
        public string Pattern { get { return (string)GetValue(PatternProperty); } set { SetValue(PatternProperty, value); } }

        // ContentCacheControl 的构造函数会先调用下面的重载，此时只有字段初始值可用；
        // 它也已生成了 m_drawing。
        private string m_modules = string.Empty;
        private double m_moduleWidth;
        private Size m_size;
        private Drawing m_drawing;

        /// <summary>
        /// 图案是否可用。
        /// </summary>
        public override bool Valid { get { return m_modules.Length > 0; } }

        /// <summary>
        /// 重新生成条码数据：每个模块占整数个设备像素，至少一个。
        /// </summary>
        public override void UpdateBarcodeCache()
        {
            string pattern = Pattern ?? string.Empty;
            // Valid only if non-empty and made of '0' and '1' alone; for example, "10a1" is
            // rejected.
            bool valid = pattern.Length > 0 && pattern.All(c => c == '0' || c == '1');
            // Compared before m_modules is overwritten, because Valid reads it; a change from one
            // valid pattern to another raises nothing.
            bool resultChanged = valid != Valid;
            // When invalid, the old width and size stay, but the empty modules make Valid false
            // and the drawing empty.
            m_modules = valid ? pattern : string.Empty;
            if (valid)
            {
                var helper = GetPixelAlignHelper();
                // Integer division: 400 pixels over 31 modules gives 12 pixels each, and the 28
                // left over go unused; a width under 31 pixels gives 0, which is raised to 1, so
                // the bars can be wider than the control.
                int pixels = Math.Max(1, helper.WidthToPixel(ActualWidth) / pattern.Length);
                m_moduleWidth = helper.PixelToWidth(pixels);
                // Height is rounded to whole device pixels and converted back.
                m_size = new Size(m_moduleWidth * pattern.Length, helper.PixelToHeight(helper.HeightToPixel(ActualHeight)));
            }
            if (resultChanged)
                OnBarcodeResultChanged(this);
        }

        /// <summary>
        /// 以浅色为底、深色画条，生成绘图缓存。
        /// </summary>
        public override void UpdateVisualCache()
        {
            var group = new DrawingGroup();
            // With no modules the group stays empty, so nothing visible is drawn.
            if (m_modules.Length > 0)
                using (var dc = group.Open())
                {
                    // The light background fills the whole size first, and dark bars are painted
                    // over it only where the module is '1'.
                    dc.DrawRectangle(new SolidColorBrush(LightColor), null, new Rect(m_size));
                    var dark = new SolidColorBrush(DarkColor);
                    for (int i = 0; i < m_modules.Length; i++)
                        if (m_modules[i] == '1')
                            dc.DrawRectangle(dark, null, new Rect(i * m_moduleWidth, 0, m_moduleWidth, m_size.Height));
                }
            m_drawing = group;
        }

        /// <summary>
        /// 按内容对齐方式放置绘图缓存。
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            double width = m_size.Width, height = m_size.Height;
            drawingContext.PushTransform(new TranslateTransform(
                GetHorizontalAlignOffset(ref width), GetVerticalAlignOffset(ref height)));
            drawingContext.DrawDrawing(m_drawing);
            // Pop matches PushTransform, so the translation does not carry into later drawing.
            drawingContext.Pop();
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            var window = new Window { Title = "BarPatternControl", Width = 480, Height = 160 };
            var barcode = new BarPatternControl { Pattern = "1010011101100101110010110001101" };
            barcode.PixelAlignScaler = new PixelAlignScaler(window, 300, 300, false);
            // The title shows the new validity whenever the result flips.
            barcode.BarcodeResultChanged += (s, e) => window.Title = "Valid: " + barcode.Valid;
            window.Content = barcode;
            new Application().Run(window);
        }
    }
}
