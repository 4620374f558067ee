#pragma warning disable 1591

namespace nsMotionSensor {
	
	
	/// <summary>
	///  Auto-generated class that contains designer created resource IDs
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public Resource() {
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
			
			// aapt resource value: 0x7f010003
			public const int adSize = 2130771971;
			
			// aapt resource value: 0x7f010004
			public const int adSizes = 2130771972;
			
			// aapt resource value: 0x7f010005
			public const int adUnitId = 2130771973;
			
			// aapt resource value: 0x7f010002
			public const int circleCrop = 2130771970;
			
			// aapt resource value: 0x7f010001
			public const int imageAspectRatio = 2130771969;
			
			// aapt resource value: 0x7f010000
			public const int imageAspectRatioAdjust = 2130771968;
		}
		
		public class Dimension {
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
			
			// aapt resource value: 0x7f070002
			public const int buttonwidth = 2131165186;
			
			// aapt resource value: 0x7f070000
			public const int spinnerht = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int spinnerwt = 2131165185;
		}
		
		public class Drawable {
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
			
			// aapt resource value: 0x7f020000
			public const int ic_stat = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Icon = 2130837505;
		}
		
		public class Id {
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
			
			// aapt resource value: 0x7f090006
			public const int accelerometer_sampling_period_calibration = 2131296262;
			
			// aapt resource value: 0x7f090017
			public const int addbutton = 2131296279;
			
			// aapt resource value: 0x7f090000
			public const int adjust_height = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int adjust_width = 2131296257;
			
			// aapt resource value: 0x7f090019
			public const int delbutton = 2131296281;
			
			// aapt resource value: 0x7f09001c
			public const int dropdown_textview = 2131296284;
			
			// aapt resource value: 0x7f090016
			public const int edit_route_add = 2131296278;
			
			// aapt resource value: 0x7f090020
			public const int id_About = 2131296288;
			
			// aapt resource value: 0x7f090014
			public const int id_admob = 2131296276;
			
			// aapt resource value: 0x7f090008
			public const int id_button_layout = 2131296264;
			
			// aapt resource value: 0x7f09001f
			public const int id_calibration = 2131296287;
			
			// aapt resource value: 0x7f090004
			public const int id_calibration_layout = 2131296260;
			
			// aapt resource value: 0x7f09000f
			public const int id_frag1 = 2131296271;
			
			// aapt resource value: 0x7f09000c
			public const int id_framelayout_hist = 2131296268;
			
			// aapt resource value: 0x7f090011
			public const int id_framelayout_raw = 2131296273;
			
			// aapt resource value: 0x7f090012
			public const int id_framelayout_spec = 2131296274;
			
			// aapt resource value: 0x7f090013
			public const int id_framelayout_vdv = 2131296275;
			
			// aapt resource value: 0x7f09000b
			public const int id_histlayoutmain = 2131296267;
			
			// aapt resource value: 0x7f090005
			public const int id_instruction_text = 2131296261;
			
			// aapt resource value: 0x7f090010
			public const int id_main_layout = 2131296272;
			
			// aapt resource value: 0x7f09001e
			public const int id_menu_hist = 2131296286;
			
			// aapt resource value: 0x7f090007
			public const int id_noise = 2131296263;
			
			// aapt resource value: 0x7f09000d
			public const int id_route_instruc = 2131296269;
			
			// aapt resource value: 0x7f090018
			public const int id_route_instruc_choose_or_delete = 2131296280;
			
			// aapt resource value: 0x7f09001d
			public const int id_save_route = 2131296285;
			
			// aapt resource value: 0x7f090002
			public const int none = 2131296258;
			
			// aapt resource value: 0x7f090015
			public const int relativeLayout1 = 2131296277;
			
			// aapt resource value: 0x7f09001a
			public const int renamebutton = 2131296282;
			
			// aapt resource value: 0x7f090009
			public const int resetbutton = 2131296265;
			
			// aapt resource value: 0x7f09000e
			public const int routespinner = 2131296270;
			
			// aapt resource value: 0x7f09001b
			public const int savebutton = 2131296283;
			
			// aapt resource value: 0x7f09000a
			public const int startbutton = 2131296266;
			
			// aapt resource value: 0x7f090003
			public const int textView1 = 2131296259;
		}
		
		public class Integer {
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
			
			// aapt resource value: 0x7f050000
			public const int google_play_services_version = 2131034112;
		}
		
		public class Layout {
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
			
			// aapt resource value: 0x7f030000
			public const int abouttext = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int calibration = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int histfraglayout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int LayoutForRawDataFragment = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int Main = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int SaveToDBLayout = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int spinnerrow = 2130903046;
		}
		
		public class Menu {
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
			
			// aapt resource value: 0x7f080000
			public const int menu = 2131230720;
		}
		
		public class String {
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
			
			// aapt resource value: 0x7f040009
			public const int ApplicationName = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int PREF_MAX_NOISE = 2130968586;
			
			// aapt resource value: 0x7f040005
			public const int accept = 2130968581;
			
			// aapt resource value: 0x7f040001
			public const int auth_google_play_services_client_facebook_display_name = 2130968577;
			
			// aapt resource value: 0x7f040000
			public const int auth_google_play_services_client_google_display_name = 2130968576;
			
			// aapt resource value: 0x7f040002
			public const int common_google_play_services_unknown_issue = 2130968578;
			
			// aapt resource value: 0x7f040008
			public const int create_calendar_message = 2130968584;
			
			// aapt resource value: 0x7f040007
			public const int create_calendar_title = 2130968583;
			
			// aapt resource value: 0x7f040006
			public const int decline = 2130968582;
			
			// aapt resource value: 0x7f040004
			public const int store_picture_message = 2130968580;
			
			// aapt resource value: 0x7f040003
			public const int store_picture_title = 2130968579;
			
			// aapt resource value: 0x7f040010
			public const int str_Add = 2130968592;
			
			// aapt resource value: 0x7f040012
			public const int str_Del = 2130968594;
			
			// aapt resource value: 0x7f040011
			public const int str_Rename = 2130968593;
			
			// aapt resource value: 0x7f04000f
			public const int str_SaveVDV = 2130968591;
			
			// aapt resource value: 0x7f04000d
			public const int str_about = 2130968589;
			
			// aapt resource value: 0x7f040019
			public const int str_abt_mssg = 2130968601;
			
			// aapt resource value: 0x7f04000b
			public const int str_at_menu_historical = 2130968587;
			
			// aapt resource value: 0x7f040017
			public const int str_calib_instructions = 2130968599;
			
			// aapt resource value: 0x7f04000e
			public const int str_calibration = 2130968590;
			
			// aapt resource value: 0x7f040013
			public const int str_hist = 2130968595;
			
			// aapt resource value: 0x7f040018
			public const int str_noise = 2130968600;
			
			// aapt resource value: 0x7f040015
			public const int str_route_instruct = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int str_route_instruct_choose_or_delete = 2130968598;
			
			// aapt resource value: 0x7f04000c
			public const int str_saveroute = 2130968588;
			
			// aapt resource value: 0x7f040014
			public const int str_tripnum_instruct = 2130968596;
		}
		
		public class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
			
			// aapt resource value: 0x7f060000
			public const int Theme_IAPTheme = 2131099648;
		}
		
		public class Styleable {
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
			
			public static int[] AdsAttrs = new int[] {
					2130771971,
					2130771972,
					2130771973};
			
			// aapt resource value: 0
			public const int AdsAttrs_adSize = 0;
			
			// aapt resource value: 1
			public const int AdsAttrs_adSizes = 1;
			
			// aapt resource value: 2
			public const int AdsAttrs_adUnitId = 2;
			
			public static int[] LoadingImageView = new int[] {
					2130771968,
					2130771969,
					2130771970};
			
			// aapt resource value: 2
			public const int LoadingImageView_circleCrop = 2;
			
			// aapt resource value: 1
			public const int LoadingImageView_imageAspectRatio = 1;
			
			// aapt resource value: 0
			public const int LoadingImageView_imageAspectRatioAdjust = 0;
		}
	}
}
#pragma warning restore 1591
