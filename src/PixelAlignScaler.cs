/*
 * Describes a target device resolution that controls use to align drawing to its pixels, with
 * orientation taken into account. GetVisualResolution swaps the horizontal and vertical values
 * when a visual's quarter-turn rotation disagrees with IsLandscape. Each setter notifies only on a
 * real change, and notifications go out only while an Owner is set, a handler is attached and the
 * scaler is not locked; a blocked notification marks the scaler changed, and Unlock sends one
 * catch-up notification with an empty name. Dispose drops the owner and all handlers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 像素打印比例器。
    /// </summary>
    public class PixelAlignScaler : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 缺省的像素比例器。
        /// </summary>
        public static PixelAlignScaler Default = new PixelAlignScaler();

        /// <summary>
        /// 构造函数。
        /// </summary>
        public PixelAlignScaler() { }

        /// <summary>
        /// 构造函数，包含参数。
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="horizontalResolution"></param>
        /// <param name="verticalResolution"></param>
        /// <param name="isLandscape"></param>
        public PixelAlignScaler(object owner, double horizontalResolution, double verticalResolution, bool isLandscape)
        {
            this.HorizontalResolution = horizontalResolution;
            this.VerticalResolution = verticalResolution;
            this.IsLandscape = isLandscape;
            // Owner is set last, so any assignment above that differs from its default finds no
            // handler and only marks the scaler changed.
            this.Owner = owner;
        }

        /// <summary>
        /// 得到元素的分辨率。
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public Size GetVisualResolution(Visual reference)
        {
            // 如果是方形的那么就不必费劲讨论了
            if (HorizontalResolution == VerticalResolution)
                return new Size(HorizontalResolution, VerticalResolution);

            // Only the visual's own transform is examined, and within a TransformGroup only the
            // first RotateTransform among its direct children.
            bool isQuarterTurn = false;
            var visualTransform = VisualTreeHelper.GetTransform(reference);
            if (visualTransform != null)
            {
                var rotateTransform = visualTransform as RotateTransform;
                if (rotateTransform == null && visualTransform is TransformGroup)
                    foreach (var transform in (visualTransform as TransformGroup).Children)
                        if (transform is RotateTransform)
                        {
                            rotateTransform = transform as RotateTransform;
                            break;
                        }

                if (rotateTransform != null)
                {
                    // Adding 0.5 and truncating rounds to the nearest degree, so 89.6 becomes 90;
                    // angles such as 180 or 450 do not count as quarter turns.
                    int angle = (int)(rotateTransform.Angle + 0.5); //负半径不处理
                    if (angle == 90 || angle == 270)
                        isQuarterTurn = true;
                }
            }

            // For 300 by 600 dpi: portrait and unrotated, or landscape and turned 90 degrees,
            // returns 300 by 600; when exactly one of the two holds, the result is 600 by 300.
            if (isQuarterTurn == IsLandscape)
                return new Size(HorizontalResolution, VerticalResolution);
            else
                return new Size(VerticalResolution, HorizontalResolution);
        }

        protected double _horizontalResolution = 96.0;
        /// <summary>
        /// 水平方向分辨率
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("水平方向分辨率。")]
        public double HorizontalResolution
        {
            get { return _horizontalResolution; }
            set
            {
                // Equal values return early, so repeated sets raise no notification.
                if (_horizontalResolution == value) return;
                _horizontalResolution = value;
                InvokePropertyChanged("HorizontalResolution");
            }
        }

        protected double _verticalResolution = 96.0;
        /// <summary>
        /// 垂直方向分辨率
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("垂直方向分辨率。")]
        public double VerticalResolution
        {
            get { return _verticalResolution; }
            set
            {
                if (_verticalResolution == value) return;
                _verticalResolution = value;
                InvokePropertyChanged("VerticalResolution");
            }
        }

        protected bool _isLandscape = false;
        /// <summary>
        /// 指示当前是横向打印吗？
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("是否是水平打印？")]
        public bool IsLandscape
        {
            get { return _isLandscape; }
            set
            {
                if (_isLandscape == value) return;
                _isLandscape = value;
                InvokePropertyChanged("IsLandscape");
            }
        }


        /// <summary>
        /// 属性改变通知依附者
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object Owner { get; protected set; }

        #region 通知改变机制

        /// <summary>
        /// 属性改变通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 添加属性改变通知处理
        /// </summary>
        /// <param name="handler"></param>
        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            // Without an owner the handler is not attached, so a scaler needs its owner before
            // controls subscribe.
            if (Owner != null) PropertyChanged += handler;
        }
        
        /// <summary>
        /// 移除属性改变通知处理
        /// </summary>
        /// <param name="handler"></param>
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            if (Owner != null) PropertyChanged -= handler;
        }

        /// <summary>
        /// 通知属性改变
        /// <para>如果当前是锁定状态那么不会发出改变通知，而会作一个标记，等待，直到解除
        /// 锁定状态的时候发出通知，并清除标记。</para>
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void InvokePropertyChanged(String propertyName)
        {
            // The pending mark is set whenever the notification cannot be sent, not only when
            // locked, and events carry Owner as sender.
            if (PropertyChanged != null && Owner != null && !IsLocked)
                PropertyChanged(Owner, new PropertyChangedEventArgs(propertyName));
            else  //等待执行
                _isChanged = true;            
        }

        /// <summary>
        /// 锁定以阻止任何属性改变通知发生。
        /// </summary>
        public void Lock()
        {
            _isLocked = true;
        }

        /// <summary>
        /// 解除对属性改变通知的阻止。
        /// </summary>
        public void Unlock()
        {
            _isLocked = false;
            if (_isChanged)
            {
                _isChanged = false;
                // The catch-up uses an empty name, which listeners treat as a general change; if
                // it still cannot be sent, the mark is set again for a later Unlock.
                InvokePropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// 是否锁定以阻止任何属性改变通知发生了？
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("属性修改通知是否被锁定？")]
        public bool IsLocked { get { return _isLocked; } }

        /// <summary>
        /// 是否处于锁定状态。
        /// </summary>
        protected bool _isLocked = false,
        /// <summary>
        /// 锁定状态期间属性值是否改变过
        /// </summary>
            _isChanged = false;
        #endregion


        /// <summary>
        /// 释放资源。主要是解除对所依附者的引用。
        /// </summary>
        public void Dispose()
        {
            // Afterwards Add and Remove do nothing and changes only set the pending mark.
            Owner = null;
            this.PropertyChanged = null;
        }
    }
}
