namespace Capture.UIA
{
    /// <summary>
    /// Represents a value in terms of a minimum and a maximum
    ///</summary>
    abstract class UIARangeBase : UIAElement
    {
        /// <summary>
        /// maximum value
        /// </summary>
        protected readonly double maxValue;

        /// <summary>
        /// minimum value
        /// </summary>
        protected readonly double minValue;

        /// <summary>
        /// current value
        /// </summary>
        protected readonly double currentValue;

        /// <summary>
        /// large change
        /// </summary>
        protected readonly double largeChange;

        /// <summary>
        /// collect value property
        /// </summary>
        private readonly bool collectValueProperties;

        /// <summary>
        /// Instantiate given element info
        /// </summary>
        /// <param name="elementInfo">element info</param>
        /// <param name="archetype">archetype</param>
        /// <param name="collectValueProperties">collect value datum like current value, maximum value, and minimum value</param>
        protected UIARangeBase(UIAElementInfo elementInfo, string archetype, bool collectValueProperties) : base(elementInfo, archetype)
        {
            this.collectValueProperties = collectValueProperties;
            // Needs a cached element that has the RangeValue properties requested.
            global::Interop.UIAutomationClient.IUIAutomationRangeValuePattern rangeValuePattern = this.GetRangeValuePattern(true);
            if (null != rangeValuePattern)
            {
                currentValue = rangeValuePattern.CachedValue;
                maxValue = rangeValuePattern.CachedMaximum;
                minValue = rangeValuePattern.CachedMinimum;
                largeChange = rangeValuePattern.CachedLargeChange;
            }
        }
        /// <inheritdoc/>
        public override int CollectInformation(System.IntPtr captureConfigHandle)
        {
            int errorCode = base.CollectInformation(captureConfigHandle);
            if (SUCCESS == errorCode)
            {
                // When false, the values are stored but not reported as properties.
                if (this.collectValueProperties)
                {
                    AddProperty("Value", false, currentValue);
                    AddProperty("Maximum Value", false, maxValue);
                    AddProperty("Minimum Value", false, minValue);
                }
            }
            return errorCode;
        }
    }

}
