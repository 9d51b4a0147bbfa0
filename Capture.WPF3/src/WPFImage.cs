namespace Capture.WPF3 {
	using System;
	using System.Reflection;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// A WPF image
	/// </summary>
	public class WPFImage: WPFElement {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFImage(WPFElementInfo elementInfo)
			: base(elementInfo, "Image") {
		}

		/// <summary>
		/// Collects the information that describes a control
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int CollectInformation(nint captureConfigHandle) {
			// Delegate to the ancestor
			int returnCode = base.CollectInformation(captureConfigHandle);
			if (returnCode == 0) {
				// Extract the image's source
				Image image = elementInfo.FrameworkElement as System.Windows.Controls.Image;
				string srcText = string.Empty;
				ImageSource imageSource = image.Source;
				if (imageSource != null) {
					try {
						// Ideally, there would be a query that showed whether this was an uri or not,
						// but the below attempts to see if its got a UriSource property first
						// before invoking the UriSource property
						PropertyInfo pi = imageSource.GetType().GetProperty("UriSource", typeof(System.Uri));
						if (pi != null) {
							// Override the null Src with a more appropriate text for this control
							System.Uri uri = pi.GetValue(imageSource, null) as System.Uri;
							if (uri != null) {
								srcText = uri.AbsoluteUri;
							}
						}
					} catch (Exception) {
					}
				}
				// Src is always added, as an empty string when no absolute URI was found.
				this.AddProperty("Src", false, srcText);
			}
			return returnCode;
		}

	}
}
