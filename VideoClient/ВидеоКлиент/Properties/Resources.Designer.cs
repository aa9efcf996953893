namespace ВидеоКлиент.Properties {
	/// <summary>
	///   The library's own pictures (Properties/Resources.resx): the wait animation and the
	///   warning sign of the camera settings dialogs.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		internal Resources() {
		}
		
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("ВидеоКлиент.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}
		
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static System.Drawing.Bitmap ajax_loader {
			get {
				return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ajax_loader", resourceCulture)));
			}
		}
		
		internal static System.Drawing.Bitmap warning {
			get {
				return ((System.Drawing.Bitmap)(ResourceManager.GetObject("warning", resourceCulture)));
			}
		}
	}
}
