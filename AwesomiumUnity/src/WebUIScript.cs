using System.Runtime.CompilerServices;
using UnityEngine;

using Awesomium.Core;

using System.ComponentModel;

namespace Awesomium.Unity 
{
	/// <summary>
	/// Base class for all WebUI-compatible MonoBehaviour scripts.
	/// </summary>
	public abstract class WebUIScript : MonoInternal.Component
	{
		/// <summary>
		/// Returns a reference to the <see cref="Awesomium.Unity.WebUIComponent"/>
		/// attached to this script's <c>GameObject</c>.
		/// </summary>
		protected WebUIComponent webUI
		{
			// The test on gameObject uses Unity's bool conversion, which is false for destroyed
			// objects. The component is looked up again on every access, not cached.
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				return ( gameObject ?
					gameObject.GetComponent<WebUIComponent>() : null );
			}
		}

		/// <summary>
		/// Determines whether or not the attached WebUIComponent
		/// is live or has been destroyed.
		/// </summary>
		public bool hasLiveWebUI
		{
		    // Returns false when the component is missing or destroyed. Only a present component
		    // is asked for IsLive.
		    [MethodImpl (MethodImplOptions.NoInlining)]
            get
			{
				WebUIComponent ui = webUI;

				if ( !ui )
					return false;
				else
					return ui.IsLive;
			}
		}

		/// <summary>
		/// The cast throws if sender is not a WebUIComponent.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		private void InterHandlerShowCreatedWebView ( object sender,
			ShowCreatedWebViewEventArgs e )
		{
			OnShowCreatedWebView ( ( WebUIComponent ) sender, e );
		}

		/// <summary>
		/// The handler is hooked only if the component exists at enable time. A component added
		/// later stays unhooked until the next enable.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected override void OnEnable ()
		{
			base.OnEnable();

			WebUIComponent ui = webUI;

			if ( !ui )
				return;

			ui.ShowCreatedWebView += InterHandlerShowCreatedWebView;
		}

		/// <summary>
		/// Both OnDisable and OnDestroy unhook the handler, so it is removed whichever runs.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected override void OnDisable ()
		{
			base.OnDisable();

			WebUIComponent ui = webUI;
			if ( ui )
				ui.ShowCreatedWebView -= InterHandlerShowCreatedWebView;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		protected override void OnDestroy ()
		{
			base.OnDestroy();

			WebUIComponent ui = webUI;

			if ( !ui )
				return;

			ui.ShowCreatedWebView -= InterHandlerShowCreatedWebView;
		}

		/// <summary>
		/// Called when a WebView will be created and show on-screen. This
		/// usually indicates the user has clicked a link that has opened
		/// in a new window or that a popup has been opened.
		/// </summary>
		/// <remarks>
		/// All script objects that inherit from WebUIScript are automatically
		/// hooked into the parent WebUIComponent, and may override this
		/// method to control how (or if) new Views are shown.
		/// </remarks>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected virtual void OnShowCreatedWebView ( WebUIComponent sender,
			ShowCreatedWebViewEventArgs e )
		{
			// By default every new view is cancelled, so pop-ups and links opening new windows
			// never show unless a subclass overrides this.
			e.Cancel = true;
		}
	}
}
