#pragma warning disable 1591

namespace GenericConnector.Droid {
	
	
	/// <summary>
	///  Helper class that holds all assigned resources.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::GenericConnector.Droid.Library.Resource.Drawable.Icon = 2130837523;
			global::GenericConnector.Droid.Library.Resource.Drawable.Launch_Icon = 2130837530;
			global::GenericConnector.Droid.Library.Resource.String.ApplicationName = 2131034113;
			global::GenericConnector.Droid.Library.Resource.String.Hello = 2131034112;
			global::GenericConnector.Droid.Library.Resource.String.app_name = 2131034115;
			global::GenericConnector.Droid.Library.Resource.String.error_add_account = 2131034116;
			global::GenericConnector.Droid.Library.Resource.String.error_no_connection = 2131034117;
			global::GenericConnector.Droid.Library.Resource.String.error_remove_account = 2131034119;
			global::GenericConnector.Droid.Library.Resource.String.error_update_account = 2131034118;
			global::GenericConnector.Droid.Library.Resource.String.library_name = 2131034114;
			global::GenericConnector.Droid.Library.Resource.Xml.authenticator = 2130968576;
			global::Xamarin.Android.NUnitLite.Resource.Id.OptionHostName = 2131230721;
			global::Xamarin.Android.NUnitLite.Resource.Id.OptionPort = 2131230722;
			global::Xamarin.Android.NUnitLite.Resource.Id.OptionRemoteServer = 2131230720;
			global::Xamarin.Android.NUnitLite.Resource.Id.OptionsButton = 2131230739;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultFullName = 2131230734;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultMessage = 2131230736;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultResultState = 2131230735;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultRunSingleMethodTest = 2131230733;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultStackTrace = 2131230737;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsFailed = 2131230726;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsId = 2131230723;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsIgnored = 2131230727;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsInconclusive = 2131230728;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsMessage = 2131230729;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsPassed = 2131230725;
			global::Xamarin.Android.NUnitLite.Resource.Id.ResultsResult = 2131230724;
			global::Xamarin.Android.NUnitLite.Resource.Id.RunTestsButton = 2131230738;
			global::Xamarin.Android.NUnitLite.Resource.Id.TestSuiteListView = 2131230740;
			global::Xamarin.Android.NUnitLite.Resource.Layout.options = 2130903040;
			global::Xamarin.Android.NUnitLite.Resource.Layout.results = 2130903041;
			global::Xamarin.Android.NUnitLite.Resource.Layout.test_result = 2130903045;
			global::Xamarin.Android.NUnitLite.Resource.Layout.test_suite = 2130903046;
			global::Xamarin.Forms.Platform.Resource.String.ApplicationName = 2131034113;
			global::Xamarin.Forms.Platform.Resource.String.Hello = 2131034112;
			global::ZXing.Mobile.Resource.Id.contentFrame = 2131230741;
			global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = 2130903047;
			global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = 2130903048;
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f050001
			public const int actionbar_textcolor = 2131099649;
			
			// aapt resource value: 0x7f050000
			public const int actionmode_backgroundcolor = 2131099648;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int Actionbar_Icon = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int ActionBarLayout = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int angle_down_gray = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int angle_left_white = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int angle_right_gray = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int box = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int checkmark_gray = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int clear_gray = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int ralvivik_connect = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int FieldContainer = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int FieldErrorContainer = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int FieldReadOnlyContainer = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int file_cabinet_blue = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int file_cabinet_gray = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int file_cabinet_green = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int file_cabinet_red = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int file_cabinet_yellow = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int Hub_Icon = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int Hub_Logo = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int Icon = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int KeywordFieldBottom = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int KeywordFieldCenter = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int KeywordFieldReadOnlyBottom = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int KeywordFieldReadOnlyCenter = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int KeywordFieldReadOnlyTop = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int KeywordFieldTop = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int Launch_Icon = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int ListBackground = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int ListItemBackground = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int minus_gray = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int plus_gray = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int plus_white = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int splash_screen_background = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int star_active_gray = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int star_inactive_gray = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int tray_blue = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int tray_gray = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int tray_green = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int tray_red = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int tray_yellow = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int undo = 2130837544;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f0a0001
			public const int OptionHostName = 2131230721;
			
			// aapt resource value: 0x7f0a0002
			public const int OptionPort = 2131230722;
			
			// aapt resource value: 0x7f0a0000
			public const int OptionRemoteServer = 2131230720;
			
			// aapt resource value: 0x7f0a0013
			public const int OptionsButton = 2131230739;
			
			// aapt resource value: 0x7f0a000e
			public const int ResultFullName = 2131230734;
			
			// aapt resource value: 0x7f0a0010
			public const int ResultMessage = 2131230736;
			
			// aapt resource value: 0x7f0a000f
			public const int ResultResultState = 2131230735;
			
			// aapt resource value: 0x7f0a000d
			public const int ResultRunSingleMethodTest = 2131230733;
			
			// aapt resource value: 0x7f0a0011
			public const int ResultStackTrace = 2131230737;
			
			// aapt resource value: 0x7f0a0006
			public const int ResultsFailed = 2131230726;
			
			// aapt resource value: 0x7f0a0003
			public const int ResultsId = 2131230723;
			
			// aapt resource value: 0x7f0a0007
			public const int ResultsIgnored = 2131230727;
			
			// aapt resource value: 0x7f0a0008
			public const int ResultsInconclusive = 2131230728;
			
			// aapt resource value: 0x7f0a0009
			public const int ResultsMessage = 2131230729;
			
			// aapt resource value: 0x7f0a0005
			public const int ResultsPassed = 2131230725;
			
			// aapt resource value: 0x7f0a0004
			public const int ResultsResult = 2131230724;
			
			// aapt resource value: 0x7f0a0012
			public const int RunTestsButton = 2131230738;
			
			// aapt resource value: 0x7f0a0014
			public const int TestSuiteListView = 2131230740;
			
			// aapt resource value: 0x7f0a000a
			public const int btn_manual_connection = 2131230730;
			
			// aapt resource value: 0x7f0a0015
			public const int contentFrame = 2131230741;
			
			// aapt resource value: 0x7f0a000c
			public const int documentLayout = 2131230732;
			
			// aapt resource value: 0x7f0a000b
			public const int fragment_container = 2131230731;
			
			// aapt resource value: 0x7f0a0016
			public const int title = 2131230742;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int options = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int results = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int scanner_activity = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int show_document = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int splash_screen = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int test_result = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int test_suite = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int zxingscanneractivitylayout = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int zxingscannerfragmentlayout = 2130903048;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f040001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f040000
			public const int Hello = 2131034112;
			
			// aapt resource value: 0x7f040004
			public const int app_name = 2131034115;
			
			// aapt resource value: 0x7f040005
			public const int error_add_account = 2131034116;
			
			// aapt resource value: 0x7f040006
			public const int error_no_connection = 2131034117;
			
			// aapt resource value: 0x7f040008
			public const int error_remove_account = 2131034119;
			
			// aapt resource value: 0x7f040007
			public const int error_update_account = 2131034118;
			
			// aapt resource value: 0x7f040003
			public const int library_name = 2131034114;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f060000
			public const int AppTheme = 2131165184;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f070000
			public const int authenticator = 2130968576;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
