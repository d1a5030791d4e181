/*
 * Converts lengths in 1/96-inch units to and from whole device pixels, using the control's
 * resolution copied once at construction, so later scaler changes need a new helper.
 */
using System;
using System.Windows;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 像素转换辅助类，根据对象的具体描述给出像素的精确转换
    /// </summary>
    public class PixelAlignHelper
    {
        #region Constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="control"></param>
        public PixelAlignHelper(PixelAlignControl control)
        {
            this.Resolution = control.Resolution;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 水平方向长度转换成像素个数（向下取整）。
        /// </summary>
        public int WidthToPixel(double width)
        {
            // Rounds down: 100 units at 300 dpi is 312.5 pixels, giving 312.
            return (int)Math.Floor(width * Resolution.Width / 96);
        }
        /// <summary>
        /// 将水平方向像素个数转换为1/96英寸单位长度。
        /// </summary>
        public double PixelToWidth(int pixel)
        {
            // Inverse without rounding: 312 pixels at 300 dpi is 99.84 units.
            return pixel * 96.0d / Resolution.Width;
        }

        /// <summary>
        /// 垂直方向长度转换成像素个数（向下取整）。
        /// </summary>
        public int HeightToPixel(double height)
        {
            return (int)Math.Floor(height * Resolution.Height / 96);
        }
        /// <summary>
        /// 将垂直方向像素个数转换为1/96英寸单位长度。
        /// </summary>
        public double PixelToHeight(int pixel)
        {
            return pixel * 96.0d / Resolution.Height;
        }

        /// <summary>
        /// 将元素大小向下对齐到整数像素。
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public Size PixelAlign(Size size)
        {
            // Floors each side to whole pixels and converts back: at 300 by 300 dpi, 100 by 50
            // becomes 99.84 by 49.92, never larger than a positive input.
            return new Size(
                Math.Floor(size.Width * Resolution.Width / 96) * 96 / Resolution.Width,
                Math.Floor(size.Height * Resolution.Height / 96) * 96 / Resolution.Height);
        }
        #endregion

        #region 字段

        /// <summary>
        /// 分辨率
        /// </summary>
        protected Size Resolution;
        #endregion
    }
}
