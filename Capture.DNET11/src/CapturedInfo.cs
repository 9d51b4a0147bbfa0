/*
 * Keeps process-wide capture state in one shared instance. Captured elements are keyed by a token
 * made from their window handle, and .NET invocation results are keyed by id.
 * RemoveUnreferencedSymbols prunes the results down to a given list of names.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Capture.DNET11
{
	[ComVisible(false)]
	public class CapturedInfo
	{
		private Hashtable capturedElements = new Hashtable();

		private Hashtable dotNETInvocationResults = new Hashtable();

		private static CapturedInfo instance = new CapturedInfo();

		public static CapturedInfo Instance
		{
			get {return instance;}
		}

		private CapturedInfo()
		{
		}

		public void PersistDotNETInvocationResult(String id, Object result)
		{
			dotNETInvocationResults[id] = result;
		}

		public Object GetDotNETInvocationResult(String id)
		{
			return dotNETInvocationResults[id];
		}

		public void RemoveUnreferencedSymbols(ArrayList referencedSymbols)
		{
			ArrayList unreferencedSymbols = new ArrayList();

			// Keys are collected first and removed in a second loop, because removing from a
			// Hashtable while enumerating it throws InvalidOperationException.
			foreach(DictionaryEntry entry in dotNETInvocationResults)
			{
				if(!referencedSymbols.Contains(entry.Key))
				{
					unreferencedSymbols.Add(entry.Key);
				}
			}

			foreach(String key in unreferencedSymbols)
			{
				dotNETInvocationResults.Remove(key);
			}
		}

		public String AddCaptureElement(CaptureElement capElement, IntPtr windowHandle)
		{
			String controlToken = GetControlTokenFromHandle(windowHandle);

			// A null element is not stored, yet its token is still returned.
			if(null != capElement)
			{
				capturedElements[controlToken] = capElement;
			}

			return controlToken;
		}

		public CaptureElement GetCaptureElement(String controlToken)
		{
			CaptureElement element = null;
			if(null != controlToken && capturedElements.ContainsKey(controlToken))
			{
				element = (CaptureElement)capturedElements[controlToken];
			}

			return element;
		}

		public CaptureElement GetCaptureElementFromHWND(IntPtr windowHandle)
		{
			return GetCaptureElement(GetControlTokenFromHandle(windowHandle));
		}

		public void RemoveCaptureElement(String controlToken)
		{
			if(null != controlToken && capturedElements.ContainsKey(controlToken))
			{
				capturedElements.Remove(controlToken);
			}
		}

		private String GetControlTokenFromHandle(IntPtr windowHandle)
		{
			// The token is the handle's decimal text, so handle 0x1A2B becomes "6699", and the
			// same handle always maps to the same entry.
			return windowHandle.ToString();
		}

	}
}
