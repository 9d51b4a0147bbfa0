namespace Capture.WPF3 {
	using System;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using Capture.DNET11;

	/// <summary>
	/// A WPF Label
	/// </summary>
	public class WPFLabel : WPFContentControl {
		/// <summary>
		/// Create the archetyped control using the element info
		/// </summary>
		/// <param name="elementInfo">Source element info</param>
		public WPFLabel(WPFElementInfo elementInfo)
			: base(elementInfo, "Label") {
		}

		/// <summary>
		/// Collects the information that describes a control
		/// </summary>
		/// <param name="captureConfigHandle">Capture configuration handle</param>
		/// <returns>0 = ok; otherwise error</returns>
		public override int CollectInformation(IntPtr captureConfigHandle) {
			// Delegate to the ancestor
			int returnCode = base.CollectInformation(captureConfigHandle);
			if (returnCode == 0) {
				// Extract the label's text
				Label label = elementInfo.FrameworkElement as Label;
				string labelText = string.Empty;
				// With null content the label text stays the empty string rather than being null.
				if (label.Content != null) {
					labelText = label.Content.ToString();
					// If it has embedded hyperlinks then The Content will be Hyperlink
					if (label.Content is Hyperlink) {
						// The link child is built only when a ContentPresenter exists in the
						// visual tree; otherwise the text stays the hyperlink's ToString value.
						ContentPresenter contentPresenter = FindFirstInVisualTree<System.Windows.Controls.ContentPresenter>(label);
						if (contentPresenter != null) {
							// The content is a hyperlink, so treat it as a paragraph
							// Create a new element info for the label's child
							WPFElementInfo paragraphElementInfo = new WPFElementInfo(elementInfo.SnapshotGenerator, contentPresenter, label, elementInfo.WindowHandleInfo, controlID + ":Link0", false);

							// Create the appropriate wrapped WPF element based on the element info
							WPFLink link = new WPFLink(paragraphElementInfo, label);
							// Perform commands and collect the information about the child
							returnCode = link.PerformControlCommands(captureConfigHandle);
							if (returnCode == 0) {
								returnCode = link.CollectInformation(captureConfigHandle);
								if (returnCode == 0) {
									labelText = link.Text.ToString();
									// Add the paragraph element to the capture hierarchy
									AddChildControl(link);
								}
							}
						}
					} // If it has an object wrapper (e.g., TextBlock), then use that for the text
					else if (label.Content is FrameworkElement) {
						// Wrapped content such as a TextBlock is read through its visual text
						// rather than its ToString value.
						labelText = CalculateTextOfFrameworkElement(label.Content as FrameworkElement);
					}
				}
				// This is checked again because the link steps above may have replaced the code
				// from the base class.
				if (returnCode == 0) {
					// Override the null Text with a more appropriate text for this control
					base.AddProperty("Text", false, labelText);
				}
			}
			return returnCode;
		}

		/// <summary>
		/// Do the filtering of the control model and properties after collection and before performing
		/// scripting actions.  This allows the details of the information to be simplified, or the 
		/// organization of the model to be reworked to facilitate control operations, or to create 
		/// "potential" or "what if" scenarios where the initial scripting actions discover the 
		/// "what if" values, e.g., initializing combobox items.
		/// </summary>
		/// <returns>0 = ok; otherwise error</returns>
		protected override int DoPostCollectFiltering() {
			int returnCode = base.DoPostCollectFiltering();
			if (returnCode == 0) {
				// Adopt any TextBlock children of the child - as the 'real' value of the label
				AdoptGrandChildrenOfAllChildrenByType(typeof(WPFTextBlock));
			}
			return returnCode;
		}

		/// <summary>
		/// A WPFElement specific to Links (hyperlinks) that can appear in a label's text
		/// </summary>
		protected class WPFLink : WPFElement {
			/// <summary>
			/// The hyperlink within a Label
			/// </summary>
			protected Hyperlink hyperLink;

			/// <summary>
			/// The text of the Link (in case we need to read it outside of a scripting operation)
			/// </summary>
			public StringBuilder Text = new StringBuilder();

			/// <summary>
			/// Create the archetyped control using the element info
			/// </summary>
			/// <param name="elementInfo">Source element info</param>
			/// <param name="label">The label containing the Hyperlink</param>
			public WPFLink(WPFElementInfo elementInfo, Label label) 
				: base(elementInfo, "Link") {
				// The hyperlink is taken from the label's content, so the label passed in must
				// hold a Hyperlink.
				this.hyperLink = label.Content as Hyperlink;
			}

			/// <summary>
			/// Collects the information that describes a control
			/// </summary>
			/// <param name="captureConfigHandle">Capture configuration handle</param>
			/// <returns>0 = ok; otherwise error</returns>
			public override int CollectInformation(IntPtr captureConfigHandle) {
				// Delegate to the ancestor
				int returnCode = base.CollectInformation(captureConfigHandle);
				if (returnCode == 0) {
					// Extract the link's text
					foreach (Inline inline in this.hyperLink.Inlines) {
						// Only Run inlines contribute text; nested spans, images and line breaks
						// are skipped.
						if (inline is Run) {
							// Runs are joined with one space, so the runs "Go" and "Home" give "Go
							// Home".
							if (Text.Length > 0) {
								Text.Append(" ");
							}
							Text.Append((inline as Run).Text);
						}
					}
					// Override the null Text with a more appropriate text for this control
					AddProperty("Text", false, Text.ToString());

					// Declare some properties needed to work like a Button (in MS UIA)
					AddProperty("Visited", false, false);
					AddProperty("Constituent", true, true);
				}
				return returnCode;
			}
		}
	}
}
