/*
 * Adds two refresh layers on top of PixelAlignControl: a content cache rebuilt by
 * UpdateContentCache and a visual cache rebuilt by UpdateVisualCache, after which the control is
 * invalidated. Lock suspends both layers and Unlock performs one full refresh; Freeze suspends
 * only the visual layer and UnFreeze performs one visual refresh. BeginInit and EndInit wrap
 * initialization in a lock so property sets made then collapse into a single refresh, and any
 * scaler change also forces a full refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace Milelix.PixelAlignControl
{
    /// <summary>
    /// 离线缓存模式的像素对齐控件，降低了反复重绘对性能的冲击。像素对齐控件中带有Content属性的
    /// 控件需要从此类派生以实现离线缓存。
    /// </summary>
    public abstract class ContentCacheControl : PixelAlignControl
    {
        #region 锁及冻结机制

        /// <summary>
        /// A single flag rather than a count, so one Unlock ends the lock however many Lock calls
        /// preceded it.
        /// </summary>
        private bool m_isLocked;

        /// <summary>
        /// 锁定。如果锁定，那么属性改变不会马上影响视觉效果，直到解除锁定为止。
        /// </summary>
        public void Lock()
        {
            m_isLocked = true;
        }

        /// <summary>
        /// 解除锁定。如果是锁定状态，那么解除锁定并触发刷新。
        /// </summary>
        public void Unlock()
        {
            if (m_isLocked)
            {
                m_isLocked = false;
                // Only a control that was locked gets the catch-up refresh; calling Unlock on an
                // unlocked control does nothing.
                UpdateContentAndVisualCache();
            }
        }

        /// <summary>
        /// 是否处于锁定状态。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLocked { get { return m_isLocked; } }


        private bool m_isFreezed;

        /// <summary>
        /// 冻结。如果冻结，那么属性改变不会马上影响视觉效果，直到解除冻结为止。
        /// 此方法只冻结了视觉层。
        /// </summary>
        public void Freeze()
        {
            m_isFreezed = true;
        }

        /// <summary>
        /// 解除冻结。如果是冻结状态，那么解除冻结并触发刷新。
        /// </summary>
        public void UnFreeze()
        {
            if (m_isFreezed)
            {
                m_isFreezed = false;
                // Refreshes only the visual layer, and does so even while the control is locked,
                // because _UpdateVisualCache checks only the freeze flag.
                _UpdateVisualCache();
            }
        }

        /// <summary>
        /// 是否处于冻结状态。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFreezed { get { return m_isFreezed; } }

        #endregion


        /// <summary>
        /// 父类严重依赖的对依赖属性进行特别设置的点，LayoutTransformProperty将以此来特别处理
        /// </summary>
        static ContentCacheControl()
        {
            // LayoutTransform changes refresh the visual layer through the hiding
            // OnVisualValueChanged below, with a pass-through coerce callback.
            FrameworkElement.LayoutTransformProperty.OverrideMetadata(
                    typeof(ContentCacheControl),
                    new FrameworkPropertyMetadata(OnVisualValueChanged, OnDummyCoerceValueCallback));
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public ContentCacheControl()
        {
            // The first cache build runs at construction, before any lock from BeginInit can
            // apply.
            UpdateContentAndVisualCache();
        }

        /// <summary>
        /// 清楚离线缓存的数据
        /// </summary>
        public abstract void UpdateContentCache();
        /// <summary>
        /// 清除视觉的缓存数据
        /// </summary>
        public abstract void UpdateVisualCache();
        /// <summary>
        /// 同时清除视觉数据和内容数据
        /// </summary>
        public virtual void UpdateContentAndVisualCache()
        {
            // Content goes first because the visual cache is built from it; when locked both steps
            // are skipped with no pending mark, leaving Unlock to redo them.
            if (!IsLocked)
            {
                UpdateContentCache();
                _UpdateVisualCache();
            }
        }

        /// <summary>
        /// 内部常规使用的方法
        /// </summary>
        protected virtual void _UpdateVisualCache()
        {
            if (!IsFreezed)
            {
                UpdateVisualCache();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// 当控件影响到了内容数据时，所有继承类都应使用此方法发起改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static void OnContentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ContentCacheControl).UpdateContentAndVisualCache();
        }

        /// <summary>
        /// 当控件属性值改变发起时，应使用此方法用于一般目标的控件内容变动
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static new void OnVisualValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as ContentCacheControl;
            // Unlike _UpdateVisualCache this also respects the lock, so visual property changes
            // made during initialization wait for EndInit.
            if (!c.IsLocked && !c.IsFreezed)
                c._UpdateVisualCache();
        }


        #region 有问题的依赖属性

        /// <summary>
        /// 什么也不做，只是为了满足设计限制的假的强制类型转换。
        /// </summary>
        /// <param name="d"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        protected static object OnDummyCoerceValueCallback(DependencyObject d, object baseValue) { return baseValue; }
        #endregion

        #region 响应比例改变事件

        /// <summary>
        /// 响应比例尺的改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void OnControlScalerChanged(string propertyName)
        {
            base.OnControlScalerChanged(propertyName);
            // Resolution feeds the pixel conversions, so any scaler change, including the
            // empty-name call made when the scaler is replaced, rebuilds content as well as
            // visuals.
            UpdateContentAndVisualCache();
        }
        #endregion

        #region 嵌套属性变化的处理机制

        /// <summary>
        /// 必须直接,开始初始化过程，父类的属性值赋值之前调用
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            Lock();
        }

        /// <summary>
        /// 必须直接。初始化结束，父类的属性值赋值之后调用；或者嵌套属性变化参数完毕之后方调用。注意此后会驱动1次视图刷新
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Unlock();
        }
        #endregion
    }
}
