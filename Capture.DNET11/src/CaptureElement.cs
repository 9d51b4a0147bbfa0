using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	/// <summary>
	/// Core of .NET capture library.  Represents an element on the screen.
	/// </summary>
	[ComVisible(false)]
    public class CaptureElement
	{
		#region CONSTANTS
		protected const string SUBTYPEPREFIX = ".NET ";
		#endregion

		#region DECLARATIONS
		/// <summary>
		/// Generic control identifier.
		/// </summary>
		protected string controlID;

		/// <summary>
		/// Item archetypes.
		/// </summary>
		private static Hashtable itemArchetypes;

		/// <summary>
		/// ItemsControl item archetypes.
		/// </summary>
		private static Hashtable itemsControlItemArchetypes;
		#endregion

		#region MEMBERS
		/// <summary>
		/// Hidden flag.
		/// </summary>
		protected bool hidden = false;

		/// <summary>
		/// Archetype of the element.
		/// </summary>
		protected System.String archetype = "GenericControl";

		/// <summary>
		/// Child elements of this element.
		/// </summary>
		protected System.Collections.ArrayList childControls = new System.Collections.ArrayList();
	
		/// <summary>
		/// Hashtable mapping a string attribute name to a captured attribute.
		/// </summary>
        protected Hashtable propertyMap = new Hashtable();
		
		protected ArrayList dotNETInvocationReturnValues = new ArrayList();
		
		private ScrollBarMixin horizontalScrollBar = null;
		private ScrollBarMixin verticalScrollBar = null;
		#endregion

		#region CONSTRUCTOR
		/// <summary>
        /// Create a new CaptureElement
		/// </summary>
		/// <param name="controlID">The control identifier, unique among the other control identifiers being captured.</param>
		/// <param name="newArchetype">The type name of the capture element.</param>
		public CaptureElement(string controlID, string newArchetype)
		{
			this.controlID = controlID;
			this.archetype = newArchetype;
		}
		#endregion

		#region PUBLIC INTERFACE
		public virtual bool TrySetSubmenu(string submenuControlId)
		{
			return false;
		}

		/// <summary>
		/// Add a child to this control.
		/// </summary>
		/// <param name="child">A child control.</param>
		public virtual void AddChildControl(CaptureElement child)
		{
			childControls.Add(child);
		}

		/// <summary>
		/// Moves all of the other element's children under this element.
		/// </summary>
		/// <param name="capElement"></param>
		public void AdoptChildren(CaptureElement capElement)
		{
			// The children are copied first, because capElement's list is cleared at the end. If
			// capElement were the same element as this one, the copy would also protect the list
			// from being changed while it is read.
			ArrayList childrenToAdd = new System.Collections.ArrayList(capElement.childControls);

			// If capElement is a direct child, its children take its exact place in the list,
			// which keeps the sibling order. Otherwise they are added at the end through
			// AddChildControl, so any override of that method still applies.
			int capElementIndex = childControls.IndexOf(capElement);
			if (capElementIndex >= 0 && capElementIndex < childControls.Count)
			{
				childControls.RemoveAt(capElementIndex);
				childControls.InsertRange(capElementIndex, childrenToAdd);
			}
			else
			{
				foreach (CaptureElement child in childrenToAdd)
				{
					this.AddChildControl(child);
				}
			}

			// After this call capElement has no children, but it stays in this list if it was not
			// a direct child.
			capElement.childControls.Clear();
		}

		/// <summary>
		/// Allow this element to collect any additional information before writing captured data
		/// into the stream.  This is different from the PostProcess function because it is called
		/// in a FIFO order manner.
		/// </summary>
		/// <param name="captureConfigHandle">Handle for which Capture Configuration to affect.</param>
		/// <returns>Capture error status code.</returns>
		public virtual int CollectInformation(IntPtr captureConfigHandle)
		{
			int returnCode = 0;

			return returnCode;
		}

		/// <summary>
		/// Perform any control commands associated with this element.
		/// </summary>
		/// <param name="captureConfigHandle">Handle for which Capture Configuration to read control commands from.</param>
		/// <returns>Capture error status code.</returns>
		public virtual int PerformControlCommands(IntPtr captureConfigHandle)
		{
			return PerformDotNETInvocation(captureConfigHandle);
		}

		/// <summary>
		/// Determine if we should write any win api children associated
		/// with this control.
		/// This should be overridden by controls that have win api children
		/// that should not be captured.
		/// </summary>
		/// <returns>True to write win api children; false, otherwise.</returns>
		public virtual bool WriteWinAPIChildren()
		{
			return true;
		}

		/// <summary>
		/// Determine if we should write this control.
		/// </summary>
		/// <returns>True to write this control; false, otherwise.</returns>
		public virtual bool WriteSelf()
		{
			return true;
		}
		#endregion

		#region SUPPORT
		/// <summary>
		/// Gets the object which this element will perform .NET Invocation on.
		/// </summary>
		/// <returns>The object which this element will perform .NET Invocation on.</returns>
		protected virtual object GetDotNETInvocationTarget()
		{
			return null;
		}

		/// <summary>
		/// Reads and executes .NET Invocation commands for this element.
		/// </summary>
		/// <param name="captureConfigHandle">Handle for which Capture Configuration to read control commands from.</param>
		/// <returns>Capture error status code.</returns>
		private int PerformDotNETInvocation(IntPtr captureConfigHandle)
		{
			int returnCode = 0;

			object target = this.GetDotNETInvocationTarget();
			if (target != null)
			{
				// The element is listed as supporting ".NET Invoke" only when it has an invocation
				// target, and this happens even if no commands are configured.
				this.AddSupportedControlCommand(".NET Invoke");
				ArrayList commands = CaptureConfiguration.GetControlCommandInfo(this.controlID, captureConfigHandle);
				// The loop stops at the first command that returns a non-zero code, and the
				// commands after it are not run. Each ".NET Invoke" entry starts a group that the
				// overload below reads in full.
				for (int i = 0; i < commands.Count && returnCode == 0; i++)
				{
					ControlCommandInfo info = commands[i] as ControlCommandInfo;
					if (info.Name == ".NET Invoke")
					{
						returnCode = this.PerformDotNETInvocation(captureConfigHandle, commands, ref i, target);
					}
				}
			}

			return returnCode;
		}

		/// <summary>
		/// Reads and executes .NET Invocation commands for this element.
		/// </summary>
		/// <param name="captureConfigHandle">Handle for which Capture Configuration to read control commands from.</param>
		/// <param name="commands">List of remaining commands.</param>
		/// <param name="index">Current index in the command list.</param>
		/// <param name="target">The target.</param>
		/// <returns>Capture error status code.</returns>
		private int PerformDotNETInvocation(IntPtr captureConfigHandle, ArrayList commands, ref int index, object target)
		{
			int returnCode = 0;
			string id = string.Empty;
			bool resultValueReturned = false;
			object resultValue = null;
			string memberName = string.Empty;

			try
			{
				ArrayList invocationParams = new ArrayList();

				while (index < commands.Count)
				{
					ControlCommandInfo info = commands[index] as ControlCommandInfo;
					// The reflection commands are read as one group that begins at the ".NET
					// Invoke" entry and ends at the first "Invoke .NET Method", "Get .NET
					// Property", "Set .NET Property" or "NoOp" entry. The caller's loop index
					// moves forward through this ref parameter, so commands already read here are
					// not read again.
					if (info.Name == ".NET Invoke")
					{
						id = info.Value.ToString();
					}
					else if (info.Name == "Invocation Target")
					{
						// An "Invocation Target" entry replaces the target with a result saved
						// earlier under the given ID. This lets the result of one invocation
						// become the target of the next.
						target = CapturedInfo.Instance.GetDotNETInvocationResult(info.Value.ToString());
					}
					else if (info.Name == "Parameter")
					{
						// Parameters, in order.
						invocationParams.Add(info.Value);
					}
					else if (info.Name == "NoOp")
					{
						// Special NO-OP case, for simply saving an object to a captured information id.
						resultValue = target;
						resultValueReturned = true;
						break;
					}
					else if (info.Name == "MemberName")
					{
						memberName = info.Value.ToString();
					}
					else if (info.Name == "Invoke .NET Method")
					{
						// Do the reflection invoke here.
						Type[] parameterTypes = new Type[invocationParams.Count];
						for (int j = 0; j < invocationParams.Count; j++)
						{
							if (invocationParams[j] != null)
							{
								parameterTypes[j] = invocationParams[j].GetType();
							}
							else
							{
								parameterTypes[j] = typeof(System.Object);
							}
						}

						// The method is looked up by the runtime types of the parameters, and a
						// null parameter is matched as System.Object. A method that declares a
						// base type or an interface, or a non-object parameter passed as null,
						// will not be found here, and the code returns ERROR_DNETCAPTURE_DNETINVOCATION_METHODNOTFOUND.
						MethodInfo methodInfo = target.GetType().GetMethod(memberName, parameterTypes);
						if (methodInfo != null)
						{
							object result = methodInfo.Invoke(target, invocationParams.ToArray());
							// ReturnType is never null, because a void method reports
							// typeof(void). A void call therefore sets resultValueReturned to true
							// and saves a null result under its ID.
							if (methodInfo.ReturnType != null)
							{
								// There has been a return type, save the result.
								resultValue = result;
								resultValueReturned = true;
							}
							else
							{
								// No return to save.
								resultValueReturned = false;
							}
						}
						else
						{
							// Invocation failure.
							returnCode = ErrorCodes.ERROR_DNETCAPTURE_DNETINVOCATION_METHODNOTFOUND;
						}
						// The group ends after the call is made, so the index stays on this entry.
						// The caller's i++ then moves on to the command after it.
						break;
					}
					else if (info.Name == "Get .NET Property")
					{
						// Get the property's value.
						PropertyInfo property = target.GetType().GetProperty(memberName);
						if (property != null)
						{
							// Any parameters collected before this entry are used as indexer
							// arguments. With no parameters, the array is empty and a plain
							// property is read.
							resultValue = property.GetValue(target, invocationParams.ToArray());
							resultValueReturned = true;
						}
						else
						{
							// Property not found.
							returnCode = ErrorCodes.ERROR_DNETCAPTURE_DNETINVOCATION_PROPNOTFOUND;
						}
						break;
					}
					else if (info.Name == "Set .NET Property")
					{
						// Set the property.
						PropertyInfo property = target.GetType().GetProperty(memberName);
						// With no parameters there is no value to assign, so the group ends
						// without an error and without any result being saved.
						if (invocationParams.Count > 0)
						{
							// first parameter is the property value.  Any successive parameters are indexer values.
							object[] indexParams = new object[invocationParams.Count - 1];
							// For example, with parameters [v, 2, "k"] the property is set to v
							// using the index arguments [2, "k"].
							for(int i = 1; i < invocationParams.Count; i++)
							{
								indexParams[i - 1] = invocationParams[i];
							}

							if (property != null)
							{
								property.SetValue(target, invocationParams[0], indexParams);
							}
							else
							{
								// Property not found.
								returnCode = ErrorCodes.ERROR_DNETCAPTURE_DNETINVOCATION_PROPNOTFOUND;
							}
						}
						break;
					}
					// else we encountered some other command that does not apply here.
					index++;
				}
			}
			catch(Exception e)
			{
				// Set error handling properties.
				CaptureConfiguration.SetLastCaptureError(captureConfigHandle, e);
				// Any exception thrown by the reflection calls or by the member itself ends up
				// here, including a null target or a non-ControlCommandInfo entry. The exception
				// is stored with the configuration handle, and the code returns ERROR_DNETCAPTURE_DNETINVOCATION_EXCEPTION. A result
				// saved before the throw is still recorded below.
				returnCode = ErrorCodes.ERROR_DNETCAPTURE_DNETINVOCATION_EXCEPTION;
			}

			if (resultValueReturned)
			{
				DotNETInvocationResult result = new DotNETInvocationResult(id, resultValue);

				// save it in the captured information temp file if the resultValue type is DOTNETOBJECT
				if (result.Type == "DOTNETOBJECT")
				{
					// Only results whose type is "DOTNETOBJECT" are saved to CapturedInfo, so only
					// those can be used later as an "Invocation Target". All other results are
					// only written out in the XML.
					CapturedInfo.Instance.PersistDotNETInvocationResult(result.ID, result.Value);
				}

				dotNETInvocationReturnValues.Add(result);
			}

			return returnCode;
		}

		/// <summary>
		/// Utility function to get a bool from the property map.
		/// </summary>
		/// <param name="propertyName">Name of the property to get the value from.</param>
		/// <param name="defaultValue">The default value to return if the property is not found in the propertyMap.</param>
		/// <returns>A bool for the named property.</returns>
		public bool GetBoolPropertyValue(string propertyName, bool defaultValue)
		{
			bool ret = defaultValue;

			CapturedProperty prop = this.GetProperty(propertyName);
			if (prop != null)
			{
				// This is a direct cast. If the stored value is not a boxed bool, an
				// InvalidCastException is thrown, and a null value causes a
				// NullReferenceException; neither falls back to defaultValue.
				ret = (bool)prop.PropertyValue;
			}

			return ret;
		}

		/// <summary>
		/// Utility function to get a Rectangle from the property map.
		/// </summary>
		/// <param name="propertyName">Name of the property to get the value from.</param>
		/// <param name="defaultValue">The default value to return if the property is not found in the propertyMap.</param>
		/// <returns>A Rectangle for the named property.</returns>
		public Rectangle GetRectanglePropertyValue(string propertyName, Rectangle defaultValue)
		{
			Rectangle ret = defaultValue;

			CapturedProperty prop = this.GetProperty(propertyName);
			if (prop != null)
			{
				// This is a direct cast. If the stored value is not a Rectangle, an exception is
				// thrown instead of returning defaultValue.
				ret = (Rectangle)prop.PropertyValue;
			}

			return ret;
		}

		/// <summary>
		/// Convenience method to add the common base properties.
		/// </summary>
		/// <param name="enabled">Value of the enabled flag.</param>
		/// <param name="visible">Value of the visible flag.</param>
		/// <param name="focused">Value of the focused flag.</param>
		/// <param name="transient">Value of the transient flag.</param>
		/// <param name="screenRect">Value of the screen relative rectangle.</param>
		/// <param name="clientRect">Value of the screen relative client rectangle.</param>
		/// <param name="vscrollVisible">Value of the vertical scroll bar visible flag.</param>
		/// <param name="hscrollVisible">Value of the horizontal scroll bar visible flag.</param>
		public void AddBaseProperties(bool enabled, bool visible, bool focused, bool transient, Rectangle screenRect, Rectangle clientRect, bool vscrollVisible = false, bool hscrollVisible = false)
		{
			// The commands property is created here without replacing an existing one. This keeps
			// any commands already added through AddSupportedControlCommand.
			if (this.GetProperty("Supported Control Commands") == null)
			{
				this.AddProperty(new SupportedControlCommandsCapturedProperty());
			}

			// Only add focused if it is true.
			if (focused == true)
			{
				this.AddProperty("Focused", false, focused);
			}

			// Only add enabled if it is false.
			if (enabled == false)
			{
				this.AddProperty("Enabled", false, enabled);
			}

			// Only add visible if it is true.
			if (visible == true)
			{
				this.AddProperty("Visible", false, visible);
			}

			// Only add transient if it is true.
			if (transient == true)
			{
				this.AddProperty("Transient", false, transient);
			}

			if (this.ShouldWriteSubType())
			{
				this.AddProperty("Subtype", false, GetSubType());
			}

			this.AddProperty("Screen Relative Rectangle", false, screenRect);

			// The client rectangle is written only when it differs from the screen rectangle. A
			// reader should treat a missing client rectangle as equal to the screen rectangle.
			if (!screenRect.Equals(clientRect))
			{
				this.AddProperty("Screen Relative Client Rectangle", false, clientRect);
			}

			if (vscrollVisible == true)
			{
				// These flags are added hidden. AddUpdateScrollBarProperties later removes them
				// and writes them again, whether the value is true or false.
				this.AddProperty("Vertical Scroll Bar Visible", true, vscrollVisible);
			}

			if (hscrollVisible == true)
			{
				this.AddProperty("Horizontal Scroll Bar Visible", true, hscrollVisible);
			}
		}

		/// <summary>
		/// Post-Process the element stack using the interface.
		/// </summary>
		/// <returns>An error code.</returns>
		public int PostProcess()
		{
			int result = 0;

			// The order is: pre-processing on this element, then each child in full, then this
			// element's own post-processing. The first non-zero code stops the rest and is
			// returned.
			result = DoPrePostProcessing();

			if (result == 0)
			{
				// Process children first.
				foreach (CaptureElement element in childControls)
				{
					result = element.PostProcess();
					if (result != 0)
					{
						break;
					}
				}
			}

			if (result == 0)
			{
				result = this.DoPostProcessing();
			}

			return result;
		}

		/// <summary>
		/// Convenience method to do custom pre-post processing.
		/// </summary>
		/// <returns>An error code.</returns>
		protected virtual int DoPrePostProcessing()
		{
			int result = 0;

			return result;
		}

		/// <summary>
		/// Convenience method to do custom post-processing.
		/// </summary>
		/// <returns>An error code.</returns>
		protected virtual int DoPostProcessing()
		{
			int result = 0;

			return result;
		}

		/// <summary>
		/// Convenience method to write this object to capture output
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		public virtual void WriteObject(IntPtr stream)
		{
			XMLUtilWrapper.WriteTag(stream, "<OBJECT>");
			
			WriteCoreInfo(stream);
			
			XMLUtilWrapper.WriteTag(stream, "<PROPERTIES>");
			
			WriteProperties(stream);
			
			XMLUtilWrapper.WriteTag(stream, "</PROPERTIES>");
			
			XMLUtilWrapper.WriteTag(stream, "<CHILDREN>");
			
			WriteChildren(stream);
			
			XMLUtilWrapper.WriteTag(stream, "</CHILDREN>");
			
			WriteExtras(stream);

			XMLUtilWrapper.WriteTag(stream, "</OBJECT>");
		}

		/// <summary>
		/// Convenience method to write the core stuff about this object.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		public virtual void WriteCoreInfo(IntPtr stream)
		{
			XMLUtilWrapper.WriteValueNode(stream, "<ID>", "</ID>", this.controlID);
			// PERFORMMERGE is always written as false.ToString(), which is "False".
			XMLUtilWrapper.WriteValueNode(stream, "<PERFORMMERGE>", "</PERFORMMERGE>", false.ToString());
			XMLUtilWrapper.WriteValueNode(stream, "<TYPE>", "</TYPE>", GetArchetype());
			if (hidden == true)
			{
				XMLUtilWrapper.WriteValueNode(stream, "<HIDDEN>", "</HIDDEN>", hidden.ToString());
			}
		}

		/// <summary>
		/// Convenience method to write extra object information into the output stream.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		public virtual void WriteExtras(IntPtr stream)
		{
			if (this.dotNETInvocationReturnValues.Count > 0)
			{
				XMLUtilWrapper.WriteTag(stream, "<DOTNETINVOCATIONRESULTS>");

				WriteDotNETInvocationResults(stream);

				XMLUtilWrapper.WriteTag(stream, "</DOTNETINVOCATIONRESULTS>");
			}
		}

		/// <summary>
		/// Writes the .NET invocation results to the captured xml.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		protected virtual void WriteDotNETInvocationResults(IntPtr stream)
		{
			DotNETInvocationResult result;
			foreach (object data in dotNETInvocationReturnValues)
			{
				result = (data as DotNETInvocationResult);

				XMLUtilWrapper.WriteTag(stream, "<DOTNETINVOCATIONRESULT>");
				XMLUtilWrapper.WriteValueNode(stream, "<ID>", "</ID>", result.ID);
				XMLUtilWrapper.WriteValueNode(stream, "<TYPE>", "</TYPE>", result.Type);
				if (result.Type == "NULL")
				{
					XMLUtilWrapper.WriteValueNode(stream, "<VALUE>", "</VALUE>", "(null)");
				}
				else
				{
					// Value is checked for null only by way of its Type being "NULL". A null Value
					// stored under any other type would throw here.
					XMLUtilWrapper.WriteValueNode(stream, "<VALUE>", "</VALUE>", result.Value.ToString());
				}
				XMLUtilWrapper.WriteTag(stream, "</DOTNETINVOCATIONRESULT>");
			}
		}
		#endregion

		#region ACCESSORS
		/// <summary>
		/// Gets or sets the control identifier.
		/// </summary>
		public string ControlID
		{
			get { return this.controlID; }
			set { this.controlID = value; }
		}

		/// <summary>
		/// Get the archetype of the Element.
		/// </summary>
		/// <returns>Archetype</returns>
		public virtual System.String GetArchetype()
		{
			return archetype;
		}

		/// <summary>
		/// Set the archetype of the Element.
		/// </summary>
		/// <param name="newArchetype">New archetype.</param>
		public virtual void SetArchetype(System.String newArchetype)
		{
			// A null or empty archetype is ignored, so the element keeps its current archetype.
			if( newArchetype != null && newArchetype.Length > 0 )
				archetype = newArchetype;
		}

		/// <summary>
		/// Obtain the subtype for this element.
		/// </summary>
		/// <returns>The subtype as a string.</returns>
		public virtual System.String GetSubType()
		{
			// For example, the archetype "Tree" gives the subtype ".NET Tree".
			return SUBTYPEPREFIX + GetArchetype();
		}

		/// <summary>
		/// Convenience method to get a captured property and add it to the list.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <param name="constituent">Hidden flag.</param>
		/// <param name="value">Value of the property.</param>
		public void AddProperty(System.String propName, bool constituent, System.Object value)
		{
			CapturedProperty captureProp = null;

			// Get canonical key.

			System.String lPropName = propName.ToLower();

			// Clean out the existing property.
			if (propertyMap.ContainsKey(lPropName))
				propertyMap.Remove(lPropName);

			// Create the new property.
			captureProp = new CapturedProperty(propName,constituent,value);

			// Map the name of the property to the property.

			propertyMap[lPropName] = captureProp;
		}

		/// <summary>
		/// Convenience method to add a property to the capture property list.
		/// </summary>
		/// <param name="newProperty">Property to add</param>
		public void AddProperty(CapturedProperty newProperty)
		{
			// Get canonical key.

			System.String lPropName = newProperty.Name.ToLower();

			if(propertyMap.ContainsKey(lPropName))
				// Remove the existing property.
				propertyMap.Remove(lPropName);

			// The later value always wins. A property added under the same name in any letter case
			// replaces the earlier one.
			propertyMap[lPropName] = newProperty;
		}

        /// <summary>
        /// Convenience method to get a captured property off of the list.
        /// </summary>
        /// <param name="propName">The name of the property to return.</param>
        /// <returns>Requested property.</returns>
        public CapturedProperty GetProperty(System.String propName)
        {
            CapturedProperty prop = null;

            // Get canonical key.

            System.String lPropName = propName.ToLower();

            if (propertyMap.ContainsKey(lPropName))
                prop = (CapturedProperty)propertyMap[lPropName];

            return prop;
        }

        /// <summary>
        /// Convenience method to remove a captured property from the list.
        /// </summary>
        /// <param name="propName">The name of the property to remove.</param>
        public void RemoveProperty(System.String propName)
        {
            // Get canonical key.

            System.String lPropName = propName.ToLower();

            if (propertyMap.ContainsKey(lPropName))
                // Remove the existing property.
                propertyMap.Remove(lPropName);
        }

        /// <summary>
        /// Convenience method to write this element's properties to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        public virtual void WriteProperties(System.IntPtr stream)
        {
            CapturedInfoController ctlr = new CapturedInfoController();

            // Write all of the property values to the output stream.
            foreach (CapturedProperty cp in propertyMap.Values)
            {
                ctlr.WriteCapturedPropertyToStream(stream, cp);
            }
        }

        /// <summary>
        /// Convenience method to write this element's children to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        public virtual void WriteChildren(System.IntPtr stream)
        {
            for (int i = 0; i < this.childControls.Count; i++)
            {
                ((CaptureElement)childControls[i]).WriteObject(stream);
            }
        }

		/// <summary>
		/// Convenience accessor to get and/or set the horizontal scroll bar.
		/// </summary>
		public ScrollBarMixin HorizontalScrollBar
		{
			get
			{
				// The scroll bar is created on first read, so the getter never returns null.
				// Setting it to null is ignored.
				if (this.horizontalScrollBar == null)
				{
					// Instantiate empty horizontal scroll bar.
					this.horizontalScrollBar = new ScrollBarMixin(ScrollBarMixin.Orientation.Horizontal, false);
				}
				return this.horizontalScrollBar;
			}
			set
			{
				if(value != null)
				{
					this.horizontalScrollBar = value;
				}
			}
		}

		/// <summary>
		/// Convenience accessor to get and/or set the vertical scroll bar.
		/// </summary>
		public ScrollBarMixin VerticalScrollBar
		{
			get
			{
				// The scroll bar is created on first read, so the getter never returns null.
				// Setting it to null is ignored.
				if (this.verticalScrollBar == null)
				{
					// Instantiate empty vertical scroll bar.
					this.verticalScrollBar = new ScrollBarMixin(ScrollBarMixin.Orientation.Vertical, false);
				}

				return this.verticalScrollBar;
			}
			set
			{
				if(value != null)
				{
					this.verticalScrollBar = value;
				}
			}
		}

		/// <summary>
		/// Determines whether or not this element is an item archetype.
		/// </summary>
		protected bool IsArchetypeAnItem
		{
			get
			{
				string archetype = this.GetArchetype();

				// The lookup is an exact, case-sensitive match against every archetype that
				// appears as an allowed child in the static table.
				return CaptureElement.itemArchetypes.ContainsKey(archetype);
			}
		}

		/// <summary>
		/// Determines whether or not this element is an ItemsControl archetype.
		/// </summary>
		protected bool IsArchetypeAnItemsControl
		{
			get
			{
				string archetype = this.GetArchetype();

				return CaptureElement.itemsControlItemArchetypes.ContainsKey(archetype);
			}
		}
		#endregion

		#region PRIVATE
		/// <summary>
		/// Gets the item archetypes which are allowed to be children to this element.
		/// </summary>
		/// <returns>The item archetypes which are allowed to be children to this element.</returns>
		protected Hashtable GetAllowedItemArchetypes()
		{
			string archetype = this.GetArchetype();

			string[] allowedItemArchetypes = null;
			// An archetype that is not in the table is allowed no item children. In that case
			// every item child counts as invalid.
			if (CaptureElement.itemsControlItemArchetypes.ContainsKey(archetype))
			{
				allowedItemArchetypes = (string[])CaptureElement.itemsControlItemArchetypes[archetype];
			}
			else
			{
				string[] empty = {};
				allowedItemArchetypes = empty;
			}

			Hashtable allowedArchetypes = new Hashtable();
			foreach(string itemArchetype in allowedItemArchetypes)
			{
				allowedArchetypes[itemArchetype] = true;
			}

			return allowedArchetypes;
		}

		/// <summary>
		/// Gets all the children items with archetypes that are not allowed to be children to this element.
		/// </summary>
		/// <returns>An ArrayList containing all the children items with archetypes that are not allowed to be children to this element.</returns>
		protected ArrayList GetChildrenItemsWithInvalidArchetypes()
		{
			ArrayList results = new ArrayList();

			Hashtable validArchetypes = this.GetAllowedItemArchetypes();

			foreach(CaptureElement element in this.childControls)
			{
				// Only children whose archetype is an item archetype are checked. Children that
				// are not items are never reported as invalid.
				if (element.IsArchetypeAnItem && !validArchetypes.ContainsKey(element.GetArchetype()))
				{
					results.Add(element);
				}
			}

			return results;
		}

		/// <summary>
		/// Helper function to update the ScrollBarMixin's captured properties.
		/// </summary>
		protected void AddUpdateScrollBarProperties()
		{
			// Reading these properties creates default hidden bars if none were set. As a result,
			// "Visible" properties with a value of false are always written.
			this.AddUpdateScrollBarProperties(this.VerticalScrollBar);
			this.AddUpdateScrollBarProperties(this.HorizontalScrollBar);
		}

		/// <summary>
		/// Helper function to update a ScrollBarMixin's captured properties.
		/// </summary>
		/// <param name="scrollBar"></param>
		private void AddUpdateScrollBarProperties(ScrollBarMixin scrollBar)
		{
			if (scrollBar.ScrollBarOrientation == ScrollBarMixin.Orientation.Vertical)
			{
				// Every key is removed before any are added back. This way, parts that are now
				// hidden or disabled leave no stale values from an earlier update.
				this.RemoveProperty("Vertical Scroll Bar Visible");
				this.RemoveProperty("Vertical Scroll Bar Enabled");
				this.RemoveProperty("Vertical Scroll Bar Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Polygon");
				this.RemoveProperty("Vertical Scroll Bar Minimum Scroll Position");
				this.RemoveProperty("Vertical Scroll Bar Maximum Scroll Position");
				this.RemoveProperty("Vertical Scroll Bar Page Size");
				this.RemoveProperty("Vertical Scroll Bar Scroll Position");
				this.RemoveProperty("Vertical Scroll Bar Tracking Scroll Position");
				this.RemoveProperty("Vertical Scroll Bar Top Arrow Visible");
				this.RemoveProperty("Vertical Scroll Bar Top Arrow Enabled");
				this.RemoveProperty("Vertical Scroll Bar Top Arrow Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Top Arrow Polygon");
				this.RemoveProperty("Vertical Scroll Bar Page Up Region Visible");
				this.RemoveProperty("Vertical Scroll Bar Page Up Region Enabled");
				this.RemoveProperty("Vertical Scroll Bar Page Up Region Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Page Up Region Polygon");
				this.RemoveProperty("Vertical Scroll Bar Thumb Visible");
				this.RemoveProperty("Vertical Scroll Bar Thumb Enabled");
				this.RemoveProperty("Vertical Scroll Bar Thumb Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Thumb Polygon");
				this.RemoveProperty("Vertical Scroll Bar Page Down Region Visible");
				this.RemoveProperty("Vertical Scroll Bar Page Down Region Enabled");
				this.RemoveProperty("Vertical Scroll Bar Page Down Region Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Page Down Region Polygon");
				this.RemoveProperty("Vertical Scroll Bar Bottom Arrow Visible");
				this.RemoveProperty("Vertical Scroll Bar Bottom Arrow Enabled");
				this.RemoveProperty("Vertical Scroll Bar Bottom Arrow Rectangle");
				this.RemoveProperty("Vertical Scroll Bar Bottom Arrow Polygon");

				this.AddProperty("Vertical Scroll Bar Visible", true, scrollBar.ScrollBarVisible);
				if (scrollBar.ScrollBarVisible == true)
				{
					this.AddProperty("Vertical Scroll Bar Enabled", true, scrollBar.ScrollBarEnabled);
					this.AddProperty("Vertical Scroll Bar Rectangle", true, scrollBar.ScrollBarRectangle);
					if (scrollBar.ScrollBarPolygon != null && scrollBar.ScrollBarPolygon.Length > 0)
					{
						this.AddProperty("Vertical Scroll Bar Polygon", true, scrollBar.ScrollBarPolygon);
					}

					// The scroll positions and the parts of the scroll bar are recorded only when
					// the bar is both visible and enabled.
					if (scrollBar.ScrollBarEnabled == true)
					{
						// Scroll position values are hidden unless the scroll bar is a standalone
						// control. All other parts of the scroll bar are always hidden.
						this.AddProperty("Vertical Scroll Bar Minimum Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.MinScrollPos);
						this.AddProperty("Vertical Scroll Bar Maximum Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.MaxScrollPos);
						this.AddProperty("Vertical Scroll Bar Page Size", !scrollBar.IsStandaloneControl, scrollBar.PageSize);
						this.AddProperty("Vertical Scroll Bar Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.ScrollPos);
						this.AddProperty("Vertical Scroll Bar Tracking Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.ScrollTrackPos);

						this.AddProperty("Vertical Scroll Bar Top Arrow Visible", true, scrollBar.TopLeftArrowVisible);
						this.AddProperty("Vertical Scroll Bar Top Arrow Enabled", true, scrollBar.TopLeftArrowEnabled);
						if (scrollBar.TopLeftArrowVisible == true)
						{
							this.AddProperty("Vertical Scroll Bar Top Arrow Rectangle", true, scrollBar.TopLeftArrowRectangle);
							if (scrollBar.TopLeftArrowPolygon != null && scrollBar.TopLeftArrowPolygon.Length > 0)
							{
								this.AddProperty("Vertical Scroll Bar Top Arrow Polygon", true, scrollBar.TopLeftArrowPolygon);
							}
						}

						this.AddProperty("Vertical Scroll Bar Page Up Region Visible", true, scrollBar.PageUpLeftRegionVisible);
						this.AddProperty("Vertical Scroll Bar Page Up Region Enabled", true, scrollBar.PageUpLeftRegionEnabled);
						if (scrollBar.PageUpLeftRegionVisible == true)
						{
							this.AddProperty("Vertical Scroll Bar Page Up Region Rectangle", true, scrollBar.PageUpLeftRegionRectangle);
							if (scrollBar.PageUpLeftRegionPolygon != null && scrollBar.PageUpLeftRegionPolygon.Length > 0)
							{
								this.AddProperty("Vertical Scroll Bar Page Up Region Polygon", true, scrollBar.PageUpLeftRegionPolygon);
							}
						}

						this.AddProperty("Vertical Scroll Bar Thumb Visible", true, scrollBar.ThumbVisible);
						this.AddProperty("Vertical Scroll Bar Thumb Enabled", true, scrollBar.ThumbEnabled);
						if (scrollBar.ThumbVisible == true)
						{
							this.AddProperty("Vertical Scroll Bar Thumb Rectangle", true, scrollBar.ThumbRectangle);
							if (scrollBar.ThumbPolygon != null && scrollBar.ThumbPolygon.Length > 0)
							{
								this.AddProperty("Vertical Scroll Bar Thumb Polygon", true, scrollBar.ThumbPolygon);
							}
						}

						this.AddProperty("Vertical Scroll Bar Page Down Region Visible", true, scrollBar.PageDownRightRegionVisible);
						this.AddProperty("Vertical Scroll Bar Page Down Region Enabled", true, scrollBar.PageDownRightRegionEnabled);
						if (scrollBar.PageDownRightRegionVisible == true)
						{
							this.AddProperty("Vertical Scroll Bar Page Down Region Rectangle", true, scrollBar.PageDownRightRegionRectangle);
							if (scrollBar.PageDownRightRegionPolygon != null && scrollBar.PageDownRightRegionPolygon.Length > 0)
							{
								this.AddProperty("Vertical Scroll Bar Page Down Region Polygon", true, scrollBar.PageDownRightRegionPolygon);
							}
						}

						this.AddProperty("Vertical Scroll Bar Bottom Arrow Visible", true, scrollBar.BottomRightArrowVisible);
						this.AddProperty("Vertical Scroll Bar Bottom Arrow Enabled", true, scrollBar.BottomRightArrowEnabled);
						if (scrollBar.BottomRightArrowVisible == true)
						{
							this.AddProperty("Vertical Scroll Bar Bottom Arrow Rectangle", true, scrollBar.BottomRightArrowRectangle);
							if (scrollBar.BottomRightArrowPolygon != null && scrollBar.BottomRightArrowPolygon.Length > 0)
							{
								this.AddProperty("Vertical Scroll Bar Bottom Arrow Polygon", true, scrollBar.BottomRightArrowPolygon);
							}
						}
					}
				}
			}
			else if (scrollBar.ScrollBarOrientation == ScrollBarMixin.Orientation.Horizontal)
			{
				this.RemoveProperty("Horizontal Scroll Bar Visible");
				this.RemoveProperty("Horizontal Scroll Bar Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Polygon");
				this.RemoveProperty("Horizontal Scroll Bar Minimum Scroll Position");
				this.RemoveProperty("Horizontal Scroll Bar Maximum Scroll Position");
				this.RemoveProperty("Horizontal Scroll Bar Page Size");
				this.RemoveProperty("Horizontal Scroll Bar Scroll Position");
				this.RemoveProperty("Horizontal Scroll Bar Tracking Scroll Position");
				this.RemoveProperty("Horizontal Scroll Bar Left Arrow Visible");
				this.RemoveProperty("Horizontal Scroll Bar Left Arrow Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Left Arrow Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Left Arrow Polygon");
				this.RemoveProperty("Horizontal Scroll Bar Page Left Region Visible");
				this.RemoveProperty("Horizontal Scroll Bar Page Left Region Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Page Left Region Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Page Left Region Polygon");
				this.RemoveProperty("Horizontal Scroll Bar Thumb Visible");
				this.RemoveProperty("Horizontal Scroll Bar Thumb Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Thumb Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Thumb Polygon");
				this.RemoveProperty("Horizontal Scroll Bar Page Right Region Visible");
				this.RemoveProperty("Horizontal Scroll Bar Page Right Region Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Page Right Region Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Page Right Region Polygon");
				this.RemoveProperty("Horizontal Scroll Bar Right Arrow Visible");
				this.RemoveProperty("Horizontal Scroll Bar Right Arrow Enabled");
				this.RemoveProperty("Horizontal Scroll Bar Right Arrow Rectangle");
				this.RemoveProperty("Horizontal Scroll Bar Right Arrow Polygon");

				this.AddProperty("Horizontal Scroll Bar Visible", true, scrollBar.ScrollBarVisible);
				if (scrollBar.ScrollBarVisible == true)
				{
					this.AddProperty("Horizontal Scroll Bar Enabled", true, scrollBar.ScrollBarEnabled);
					this.AddProperty("Horizontal Scroll Bar Rectangle", true, scrollBar.ScrollBarRectangle);
					if (scrollBar.ScrollBarPolygon != null && scrollBar.ScrollBarPolygon.Length > 0)
					{
						this.AddProperty("Horizontal Scroll Bar Polygon", true, scrollBar.ScrollBarPolygon);
					}

					if (scrollBar.ScrollBarEnabled == true)
					{
						this.AddProperty("Horizontal Scroll Bar Minimum Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.MinScrollPos);
						this.AddProperty("Horizontal Scroll Bar Maximum Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.MaxScrollPos);
						this.AddProperty("Horizontal Scroll Bar Page Size", !scrollBar.IsStandaloneControl, scrollBar.PageSize);
						this.AddProperty("Horizontal Scroll Bar Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.ScrollPos);
						this.AddProperty("Horizontal Scroll Bar Tracking Scroll Position", !scrollBar.IsStandaloneControl, scrollBar.ScrollTrackPos);

						// Horizontal bars use the shared TopLeft, PageUpLeft, PageDownRight and
						// BottomRight members for their left and right parts.
						this.AddProperty("Horizontal Scroll Bar Left Arrow Visible", true, scrollBar.TopLeftArrowVisible);
						this.AddProperty("Horizontal Scroll Bar Left Arrow Enabled", true, scrollBar.TopLeftArrowEnabled);
						if (scrollBar.TopLeftArrowVisible == true)
						{
                            this.AddProperty("Horizontal Scroll Bar Left Arrow Rectangle", true, scrollBar.TopLeftArrowRectangle);
							if (scrollBar.TopLeftArrowPolygon != null && scrollBar.TopLeftArrowPolygon.Length > 0)
							{
								this.AddProperty("Horizontal Scroll Bar Left Arrow Polygon", true, scrollBar.TopLeftArrowPolygon);
							}
						}

						this.AddProperty("Horizontal Scroll Bar Page Left Region Visible", true, scrollBar.PageUpLeftRegionVisible);
						this.AddProperty("Horizontal Scroll Bar Page Left Region Enabled", true, scrollBar.PageUpLeftRegionEnabled);
						if (scrollBar.PageUpLeftRegionVisible == true)
						{
							this.AddProperty("Horizontal Scroll Bar Page Left Region Rectangle", true, scrollBar.PageUpLeftRegionRectangle);
							if (scrollBar.PageUpLeftRegionPolygon != null && scrollBar.PageUpLeftRegionPolygon.Length > 0)
							{
								this.AddProperty("Horizontal Scroll Bar Page Left Region Polygon", true, scrollBar.PageUpLeftRegionPolygon);
							}
						}

						this.AddProperty("Horizontal Scroll Bar Thumb Visible", true, scrollBar.ThumbVisible);
						this.AddProperty("Horizontal Scroll Bar Thumb Enabled", true, scrollBar.ThumbEnabled);
						if (scrollBar.ThumbVisible == true)
						{
							this.AddProperty("Horizontal Scroll Bar Thumb Rectangle", true, scrollBar.ThumbRectangle);
							if (scrollBar.ThumbPolygon != null && scrollBar.ThumbPolygon.Length > 0)
							{
								this.AddProperty("Horizontal Scroll Bar Thumb Polygon", true, scrollBar.ThumbPolygon);
							}
						}

						this.AddProperty("Horizontal Scroll Bar Page Right Region Visible", true, scrollBar.PageDownRightRegionVisible);
						this.AddProperty("Horizontal Scroll Bar Page Right Region Enabled", true, scrollBar.PageDownRightRegionEnabled);
						if (scrollBar.PageDownRightRegionVisible == true)
						{
							this.AddProperty("Horizontal Scroll Bar Page Right Region Rectangle", true, scrollBar.PageDownRightRegionRectangle);
							if (scrollBar.PageDownRightRegionPolygon != null && scrollBar.PageDownRightRegionPolygon.Length > 0)
							{
								this.AddProperty("Horizontal Scroll Bar Page Right Region Polygon", true, scrollBar.PageDownRightRegionPolygon);
							}
						}

						this.AddProperty("Horizontal Scroll Bar Right Arrow Visible", true, scrollBar.BottomRightArrowVisible);
						this.AddProperty("Horizontal Scroll Bar Right Arrow Enabled", true, scrollBar.BottomRightArrowEnabled);
						if (scrollBar.BottomRightArrowVisible == true)
						{
							this.AddProperty("Horizontal Scroll Bar Right Arrow Rectangle", true, scrollBar.BottomRightArrowRectangle);
							if (scrollBar.BottomRightArrowPolygon != null && scrollBar.BottomRightArrowPolygon.Length > 0)
							{
								this.AddProperty("Horizontal Scroll Bar Right Arrow Polygon", true, scrollBar.BottomRightArrowPolygon);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Convenience method to add supported control command.
		/// </summary>
		/// <param name="controlCommand">supported control command</param>
		protected void AddSupportedControlCommand(string controlCommand)
		{
			// The `as` cast also returns null if a plain CapturedProperty is stored under this
			// name. In that case it is replaced by a new, empty commands property.
			SupportedControlCommandsCapturedProperty existing = this.GetProperty("Supported Control Commands") as SupportedControlCommandsCapturedProperty;
			if (existing == null)
			{
				existing = new SupportedControlCommandsCapturedProperty();
				this.AddProperty(existing);
			}

			existing.AddSupportedControlCommand(controlCommand);
		}
		#endregion

		#region STATIC CONSTRUCTOR
		/// <summary>
		/// Each key is the archetype of a container, and its value lists the item archetypes that
		/// may appear directly under it. itemArchetypes is derived from these values, so a new item
		/// type only needs to be added here.
		/// </summary>
		static CaptureElement()
		{
			// Cache results for speed.  Building these sorts of tables are expensive.
			
			CaptureElement.itemArchetypes = new Hashtable();

			CaptureElement.itemsControlItemArchetypes = new Hashtable();
			
			CaptureElement.itemsControlItemArchetypes["Tree"] = new string[] {
				"TreeItem"
			};

			CaptureElement.itemsControlItemArchetypes["Menu"] = new string[] {
				"MenuItem"
			};

			CaptureElement.itemsControlItemArchetypes["TabBar"] = new string[] {
				"TabItem"
			};

			CaptureElement.itemsControlItemArchetypes["ListView"] = new string[] {
				"ListViewItem",
				"ListViewHeaderItem"
			};

			// ListViewItem and GridRow appear both as items and as containers, so they are checked
			// in both roles.
			CaptureElement.itemsControlItemArchetypes["ListViewItem"] = new string[] {
				"ListViewSubItem"
			};

			CaptureElement.itemsControlItemArchetypes["ComboBox"] = new string[] {
				"ListBoxItem",
				"ComboBoxItem"
			};

			CaptureElement.itemsControlItemArchetypes["ListBox"] = new string[] {
				"ListBoxItem",
				"ComboBoxItem"
			};

			CaptureElement.itemsControlItemArchetypes["ToolBar"] = new string[] {
				"MenuItem"
			};

			CaptureElement.itemsControlItemArchetypes["Grid"] = new string[] {
				"GridCell",
				"GridHeaderItem",
				"GridLeftHeaderItem",
				"GridRow"
			};

			CaptureElement.itemsControlItemArchetypes["GridRow"] = new string[] {
				"GridCell",
				"GridLeftHeaderItem"
			};

			// Populate item archetypes with unique values from the collection.
			foreach (string[] validChildArchetypes in CaptureElement.itemsControlItemArchetypes.Values)
			{
				foreach(string childArchetype in validChildArchetypes)
				{
					// Several containers list the same child, for example both ComboBox and
					// ListBox list ListBoxItem. The check keeps just one key for each.
					if (!CaptureElement.itemArchetypes.ContainsKey(childArchetype))
					{
						CaptureElement.itemArchetypes[childArchetype] = true;
					}
				}
			}
		}
		#endregion

		#region ACCESSORS
		public int NumberOfChildren
		{
			get { return this.childControls.Count; }
		}
		#endregion

		protected virtual bool ShouldWriteSubType()
		{
			return true;
		}
	}
}
