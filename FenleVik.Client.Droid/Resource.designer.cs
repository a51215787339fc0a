#pragma warning disable 1591

namespace FenleVik.Client.Droid {
	
	
	/// <summary>
	///  Fichier de désignation automatique de ressources. <br/><br/>Reconstruisez l'application modifiée pour mettre à jour ce fichier de désignateur.<br/>
	///  Avertissement : ce fichier de désignateur de ressource doit être accessible en lecture seule. <br/><br/> Si vous devez
	///  modifier ce fichier, assurez-vous de le supprimer du fichier nommé $(MSBuildProjectDirectory)/Resources/Resource.designer.cs
	///  et reconstruisez l'application pour pouvoir le recréer.
	/// </summary>
	public partial class Resource {
		
		public class Id {
			
			public const int Code_Phone = 2131230720;
			
			public const int Code_TEXT = 2131230721;
			
			public const int content_frame = 2131230722;
			
			public const int DisclaimerContentWeb = 2131230723;
			
			public const int DisclaimerMainLayout_Error = 2131230724;
			
			public const int DisclaimerMainLayout_Loading = 2131230725;
			
			public const int DoesNotSaveCard_RadioButton = 2131230726;
			
			public const int DoesNotSaveCardExist_Layout = 2131230727;
			
			public const int DoesNotSaveResidualAmountTickets_RadioButton = 2131230728;
			
			public const int imageView1 = 2131230729;
			
			public const int layout_error = 2131230730;
			
			public const int layout_loading = 2131230731;
			
			public const int LegalTender_ListView = 2131230732;
			
			public const int ll_signup_birthdate = 2131230733;
			
			public const int loader = 2131230734;
			
			public const int LogIn_Error_Label = 2131230735;
			
			public const int LogIn_Error_Layout = 2131230736;
			
			public const int next = 2131230737;
			
			public const int pagerTickets = 2131230738;
			
			public const int pages = 2131230739;
			
			public const int PaymentMeans_ListView = 2131230740;
			
			public const int phone_code = 2131230741;
			
			public const int phone_number = 2131230742;
			
			public const int progressBar = 2131230743;
			
			public const int ProgressBarLayout = 2131230744;
			
			public const int ResetPassword_Error = 2131230745;
			
			public const int ResetPassword_ErrorLayout = 2131230746;
			
			public const int SaveCard_RadioButton = 2131230747;
			
			public const int SaveCard_RadioButton2 = 2131230748;
			
			public const int SavedCard_Information = 2131230749;
			
			public const int SavedCardExist_Layout = 2131230750;
			
			public const int SendUsername_Error = 2131230751;
			
			public const int SendUsername_ErrorLayout = 2131230752;
			
			public const int sign_up_ask_menu_item_skip = 2131230753;
			
			public const int signup_confirmar_password = 2131230754;
			
			public const int signup_email = 2131230755;
			
			public const int signup_last_name = 2131230756;
			
			public const int signup_layout_birthdate = 2131230757;
			
			public const int signup_name = 2131230758;
			
			public const int signup_password = 2131230759;
			
			public const int signup_phone = 2131230760;
			
			public const int spinProfiles = 2131230761;
			
			public const int SplashProgressBar = 2131230762;
			
			public const int ticketdetailsactivity_singlemulticard = 2131230763;
			
			public const int toolBar = 2131230764;
			
			public const int tv_ticket_detail_downloaded = 2131230766;
			
			public const int tv_ticket_detail_outofdate = 2131230767;
			
			public const int txtSignupEmail = 2131230768;
			
			public const int txtSignupName = 2131230769;
			
			public const int txtSignupSurname = 2131230770;
			
			public const int ValidateTicket_Title_Label = 2131230771;
			
			public const int ValidateWereCaptchaButton = 2131230772;
			
			public const int viewpager = 2131230773;
			
			public const int webview = 2131230774;
			
			public const int WebView_ErrorLayout = 2131230775;
			
			public const int WebView_ErrorText = 2131230776;
			
			public const int WebView_LoadingLayout = 2131230777;
			
			public const int WebView_LoadingText = 2131230778;
			
			public const int WebView_Webview = 2131230779;
			
			public const int nav_view = 2131230780;
			
			public const int nav_header_name = 2131230781;
			
			public const int nav_header_profile = 2131230782;
			
			public const int nav_header_tickets = 2131230783;
			
			public const int nav_header_cart = 2131230784;
			
			public const int nav_home = 2131230785;
			
			public const int nav_tickets = 2131230786;
			
			public const int nav_catalog = 2131230787;
			
			public const int nav_cart = 2131230788;
			
			public const int nav_profile = 2131230789;
			
			public const int nav_orders = 2131230790;
			
			public const int nav_disclaimer = 2131230791;
			
			public const int nav_logout = 2131230792;
			
			public const int nav_login = 2131230793;
			
			public const int nav_logout_now = 2131230794;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296256;
			
			public const int abc_config_activityShortDur = 2131296257;
			
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			public const int bottom_sheet_slide_duration = 2131296259;
			
			public const int cancel_button_image_alpha = 2131296260;
			
			public const int config_tooltipAnimTime = 2131296261;
			
			public const int design_snackbar_text_max_lines = 2131296262;
			
			public const int design_tab_indicator_anim_duration_ms = 2131296263;
			
			public const int hide_password_duration = 2131296264;
			
			public const int mtrl_btn_anim_delay_ms = 2131296265;
			
			public const int mtrl_btn_anim_duration_ms = 2131296266;
			
			public const int mtrl_chip_anim_duration = 2131296267;
			
			public const int mtrl_tab_indicator_anim_duration_ms = 2131296268;
			
			public const int show_password_duration = 2131296269;
			
			public const int status_bar_notification_info_maxnum = 2131296270;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Interpolator {
			
			public const int mtrl_fast_out_linear_in = 2131361792;
			
			public const int mtrl_fast_out_slow_in = 2131361793;
			
			public const int mtrl_linear = 2131361794;
			
			public const int mtrl_linear_out_slow_in = 2131361795;
			
			static Interpolator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public class Layout {
			
			public const int abc_action_bar_title_item = 2131427328;
			
			public const int abc_action_bar_up_container = 2131427329;
			
			public const int abc_action_menu_item_layout = 2131427330;
			
			public const int abc_action_menu_layout = 2131427331;
			
			public const int abc_action_mode_bar = 2131427332;
			
			public const int abc_action_mode_close_item_material = 2131427333;
			
			public const int abc_activity_chooser_view = 2131427334;
			
			public const int abc_activity_chooser_view_list_item = 2131427335;
			
			public const int abc_alert_dialog_button_bar_material = 2131427336;
			
			public const int abc_alert_dialog_material = 2131427337;
			
			public const int abc_alert_dialog_title_material = 2131427338;
			
			public const int abc_cascading_menu_item_layout = 2131427339;
			
			public const int abc_dialog_title_material = 2131427340;
			
			public const int abc_expanded_menu_layout = 2131427341;
			
			public const int abc_list_menu_item_checkbox = 2131427342;
			
			public const int abc_list_menu_item_icon = 2131427343;
			
			public const int abc_list_menu_item_layout = 2131427344;
			
			public const int abc_list_menu_item_radio = 2131427345;
			
			public const int abc_popup_menu_header_item_layout = 2131427346;
			
			public const int abc_popup_menu_item_layout = 2131427347;
			
			public const int abc_screen_content_include = 2131427348;
			
			public const int abc_screen_simple = 2131427349;
			
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
			
			public const int abc_screen_toolbar = 2131427351;
			
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
			
			public const int abc_search_view = 2131427353;
			
			public const int abc_select_dialog_material = 2131427354;
			
			public const int abc_tooltip = 2131427355;
			
			public const int action_bar_cart_layout = 2131427356;
			
			public const int action_bar_tickets_layout = 2131427357;
			
			public const int cart = 2131427358;
			
			public const int cart_entry = 2131427359;
			
			public const int cart_entry_profile = 2131427360;
			
			public const int cart_profiles = 2131427361;
			
			public const int cart_profiles_item = 2131427362;
			
			public const int catalog = 2131427363;
			
			public const int catalog_item = 2131427364;
			
			public const int catalog_purchase = 2131427365;
			
			public const int code_verification = 2131427366;
			
			public const int design_bottom_navigation_item = 2131427367;
			
			public const int design_bottom_sheet_dialog = 2131427368;
			
			public const int design_layout_snackbar = 2131427369;
			
			public const int design_layout_snackbar_include = 2131427370;
			
			public const int design_layout_tab_icon = 2131427371;
			
			public const int design_layout_tab_text = 2131427372;
			
			public const int design_menu_item_action_area = 2131427373;
			
			public const int design_navigation_item = 2131427374;
			
			public const int design_navigation_item_header = 2131427375;
			
			public const int design_navigation_item_separator = 2131427376;
			
			public const int design_navigation_item_subheader = 2131427377;
			
			public const int design_navigation_menu = 2131427378;
			
			public const int design_navigation_menu_item = 2131427379;
			
			public const int design_text_input_password_icon = 2131427380;
			
			public const int disclaimer = 2131427381;
			
			public const int home = 2131427382;
			
			public const int log_in = 2131427383;
			
			public const int main = 2131427384;
			
			public const int mtrl_layout_snackbar = 2131427385;
			
			public const int mtrl_layout_snackbar_include = 2131427386;
			
			public const int my_profile = 2131427387;
			
			public const int nav_header = 2131427388;
			
			public const int notification_action = 2131427389;
			
			public const int notification_action_tombstone = 2131427390;
			
			public const int notification_media_action = 2131427391;
			
			public const int notification_media_cancel_action = 2131427392;
			
			public const int notification_template_big_media = 2131427393;
			
			public const int notification_template_big_media_custom = 2131427394;
			
			public const int notification_template_big_media_narrow = 2131427395;
			
			public const int notification_template_big_media_narrow_custom = 2131427396;
			
			public const int notification_template_custom_big = 2131427397;
			
			public const int notification_template_icon_group = 2131427398;
			
			public const int notification_template_lines_media = 2131427399;
			
			public const int notification_template_media = 2131427400;
			
			public const int notification_template_media_custom = 2131427401;
			
			public const int notification_template_part_chronometer = 2131427402;
			
			public const int notification_template_part_time = 2131427403;
			
			public const int orders = 2131427404;
			
			public const int orders_item = 2131427405;
			
			public const int payment_mean = 2131427406;
			
			public const int payment_mean_item = 2131427407;
			
			public const int phone_activation = 2131427408;
			
			public const int phone_codes = 2131427409;
			
			public const int phone_codes_item = 2131427410;
			
			public const int product_detail = 2131427411;
			
			public const int product_detail_profile = 2131427412;
			
			public const int products = 2131427413;
			
			public const int products_item = 2131427414;
			
			public const int purchase_completed = 2131427415;
			
			public const int reset_password = 2131427416;
			
			public const int sale_terms = 2131427417;
			
			public const int select_dialog_item_material = 2131427418;
			
			public const int select_dialog_multichoice_material = 2131427419;
			
			public const int select_dialog_singlechoice_material = 2131427420;
			
			public const int send_username = 2131427421;
			
			public const int sign_up = 2131427422;
			
			public const int sign_up_ask = 2131427423;
			
			public const int sign_up_profile = 2131427424;
			
			public const int splash_screen = 2131427425;
			
			public const int support_simple_spinner_dropdown_item = 2131427426;
			
			public const int ticket_details = 2131427427;
			
			public const int ticket_details_info = 2131427428;
			
			public const int ticket_details_qrcode = 2131427429;
			
			public const int ticket_details_used = 2131427430;
			
			public const int tickets = 2131427431;
			
			public const int tickets_activated_ticket = 2131427432;
			
			public const int tickets_idle_ticket = 2131427433;
			
			public const int toolbar = 2131427434;
			
			public const int validate_ticket = 2131427435;
			
			public const int validate_ticket_count = 2131427436;
			
			public const int webview = 2131427437;
			
			public const int zxingscanneractivitylayout = 2131427438;
			
			public const int zxingscannerfragmentlayout = 2131427439;
			
			public const int AppInitializationActivity = 2131427440;
			
			public const int CartFragment = 2131427441;
			
			public const int CatalogFragment = 2131427442;
			
			public const int Code = 2131427443;
			
			public const int Disclaimer = 2131427444;
			
			public const int fragment_my_profile = 2131427445;
			
			public const int fragment_orders = 2131427446;
			
			public const int fragment_ticket_details = 2131427447;
			
			public const int fragment_ticket_details_qrcode = 2131427448;
			
			public const int fragment_tickets = 2131427449;
			
			public const int HomeFragment = 2131427450;
			
			public const int LogInView = 2131427451;
			
			public const int Main = 2131427452;
			
			public const int PaymentMean = 2131427453;
			
			public const int PhoneActivation = 2131427454;
			
			public const int Products = 2131427455;
			
			public const int Profiles = 2131427456;
			
			public const int ResetPasswordActivity = 2131427457;
			
			public const int Sale_PurchaseCompletedView = 2131427458;
			
			public const int SendUsernameActivity = 2131427459;
			
			public const int SignUp = 2131427460;
			
			public const int SignUpAsk = 2131427461;
			
			public const int SplashScreen = 2131427462;
			
			public const int TermsOfSale = 2131427463;
			
			public const int TicketDetails = 2131427464;
			
			public const int TicketDetailsInfoFragment = 2131427465;
			
			public const int ValidateTicketCountView = 2131427466;
			
			public const int ValidateTicketView = 2131427467;
			
			public const int WebViewActivity = 2131427468;
			
			public const int Logout = 2131427469;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int nav_menu = 2131492864;
			
			public const int toolbar_menu = 2131492865;
			
			public const int toolbar_skip = 2131492866;
			
			public const int SignUpAsk = 2131492867;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class Mipmap {
			
			public const int ic_launcher = 2131558400;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public class Plurals {
			
			public const int Cart_ErrorMaxSaleNumberReached = 2131623936;
			
			public const int SignUp_ErrorInvalidPasswordText = 2131623937;
			
			public const int ValidateTicketCount_Ask = 2131623938;
			
			public const int lbl_max_sales_reached = 2131623939;
			
			public const int PlannedTicketsForValidation_Message = 2131623940;
			
			public const int SignUp_PasswordRulesDesc = 2131623941;
			
			public const int NavHeader_Tickets = 2131623942;
			
			public const int NavHeader_Cart = 2131623943;
			
			static Plurals() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Plurals() {
			}
		}
		
		public class String {
			
			public const int abc_action_bar_home_description = 2131689743;
			
			public const int abc_action_bar_up_description = 2131689744;
			
			public const int abc_action_menu_overflow_description = 2131689745;
			
			public const int abc_action_mode_done = 2131689746;
			
			public const int abc_activity_chooser_view_see_all = 2131689747;
			
			public const int abc_activitychooserview_choose_application = 2131689748;
			
			public const int abc_capital_off = 2131689749;
			
			public const int abc_capital_on = 2131689750;
			
			public const int abc_font_family_body_1_material = 2131689751;
			
			public const int abc_font_family_body_2_material = 2131689752;
			
			public const int abc_font_family_button_material = 2131689753;
			
			public const int abc_font_family_caption_material = 2131689754;
			
			public const int abc_font_family_display_1_material = 2131689755;
			
			public const int abc_font_family_display_2_material = 2131689756;
			
			public const int abc_font_family_display_3_material = 2131689757;
			
			public const int abc_font_family_display_4_material = 2131689758;
			
			public const int abc_font_family_headline_material = 2131689759;
			
			public const int abc_font_family_menu_material = 2131689760;
			
			public const int abc_font_family_subhead_material = 2131689761;
			
			public const int abc_font_family_title_material = 2131689762;
			
			public const int abc_menu_alt_shortcut_label = 2131689763;
			
			public const int abc_menu_ctrl_shortcut_label = 2131689764;
			
			public const int abc_menu_delete_shortcut_label = 2131689765;
			
			public const int abc_menu_enter_shortcut_label = 2131689766;
			
			public const int abc_menu_function_shortcut_label = 2131689767;
			
			public const int abc_menu_meta_shortcut_label = 2131689768;
			
			public const int abc_menu_shift_shortcut_label = 2131689769;
			
			public const int abc_menu_space_shortcut_label = 2131689770;
			
			public const int abc_menu_sym_shortcut_label = 2131689771;
			
			public const int abc_prepend_shortcut_label = 2131689772;
			
			public const int abc_search_hint = 2131689773;
			
			public const int abc_searchview_description_clear = 2131689774;
			
			public const int abc_searchview_description_query = 2131689775;
			
			public const int abc_searchview_description_search = 2131689776;
			
			public const int abc_searchview_description_submit = 2131689777;
			
			public const int abc_searchview_description_voice = 2131689778;
			
			public const int abc_shareactionprovider_share_with = 2131689779;
			
			public const int abc_shareactionprovider_share_with_application = 2131689780;
			
			public const int abc_toolbar_collapse_description = 2131689781;
			
			public const int AccessDeniedErrorMessage = 2131689472;
			
			public const int AccessDeniedErrorTitle = 2131689473;
			
			public const int AccessDeniedLoading = 2131689474;
			
			public const int appbar_scrolling_view_behavior = 2131689782;
			
			public const int AppInitialization_CatalogNotFoundMsg = 2131689475;
			
			public const int AppInitialization_CatalogNotFoundTitle = 2131689476;
			
			public const int ApplicationName = 2131689477;
			
			public const int bottom_sheet_behavior = 2131689783;
			
			public const int Cancel = 2131689478;
			
			public const int CartEntry_OtherFare = 2131689479;
			
			public const int CartProfiles_Others = 2131689480;
			
			public const int CartProfiles_Title = 2131689481;
			
			public const int Cart_AddNew = 2131689482;
			
			public const int Cart_Buy = 2131689483;
			
			public const int Cart_Error = 2131689484;
			
			public const int Cart_ErrorMaxSaleNumberReachedPerCustomer = 2131689485;
			
			public const int Cart_ErrorProductNotFound = 2131689486;
			
			public const int Cart_ErrorProfileNotFound = 2131689487;
			
			public const int Cart_Loading = 2131689488;
			
			public const int Cart_Title = 2131689489;
			
			public const int Cart_Total = 2131689490;
			
			public const int Catalog_Cart = 2131689491;
			
			public const int Catalog_Empty = 2131689492;
			
			public const int Catalog_LastPurchases = 2131689493;
			
			public const int Catalog_Loading = 2131689494;
			
			public const int Catalog_LoadingError = 2131689495;
			
			public const int Catalog_Title = 2131689496;
			
			public const int character_counter_content_description = 2131689784;
			
			public const int character_counter_pattern = 2131689785;
			
			public const int CodeVerification_Blacklisted = 2131689497;
			
			public const int CodeVerification_DelayExceeded = 2131689498;
			
			public const int CodeVerification_Info = 2131689499;
			
			public const int CodeVerification_LoadingNext = 2131689500;
			
			public const int CodeVerification_LoadingRequest = 2131689501;
			
			public const int CodeVerification_MaxAttempsExceeded = 2131689502;
			
			public const int CodeVerification_Next = 2131689503;
			
			public const int CodeVerification_Resend = 2131689504;
			
			public const int CodeVerification_Title = 2131689505;
			
			public const int CodeVerification_WrongCode = 2131689506;
			
			public const int CodeVerification_WrongMobilePhone = 2131689507;
			
			public const int com_crashlytics_android_build_id = 2131689786;
			
			public const int ConnectionRequired_Error = 2131689508;
			
			public const int ConnectionRequired_Title = 2131689509;
			
			public const int Currency = 2131689510;
			
			public const int Disclaimer_Error = 2131689511;
			
			public const int Disclaimer_Loading = 2131689512;
			
			public const int Disclaimer_Title = 2131689513;
			
			public const int Error = 2131689514;
			
			public const int fab_transformation_scrim_behavior = 2131689787;
			
			public const int fab_transformation_sheet_behavior = 2131689788;
			
			public const int FontFamilyBlack = 2131689515;
			
			public const int FontFamilyCondensed = 2131689516;
			
			public const int FontFamilyLight = 2131689517;
			
			public const int FontFamilyMedium = 2131689518;
			
			public const int FontFamilyRegular = 2131689519;
			
			public const int FontFamilyThin = 2131689520;
			
			public const int Hello = 2131689521;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131689789;
			
			public const int Home_BuyTickets = 2131689522;
			
			public const int Home_MyTickets = 2131689523;
			
			public const int Home_Title = 2131689524;
			
			public const int Info = 2131689525;
			
			public const int Invoice = 2131689526;
			
			public const int Loading = 2131689527;
			
			public const int LoadingMessage = 2131689528;
			
			public const int LogIn_AuthError = 2131689529;
			
			public const int LogIn_ChangeAccount = 2131689530;
			
			public const int LogIn_ForgotLogin = 2131689531;
			
			public const int LogIn_Loading = 2131689532;
			
			public const int LogIn_LogIn = 2131689533;
			
			public const int LogIn_LoginHeading = 2131689535;
			
			public const int LogIn_LogOut = 2131689534;
			
			public const int LogIn_OtpErrorMsg = 2131689536;
			
			public const int LogIn_OtpErrorTitle = 2131689537;
			
			public const int LogIn_Password = 2131689538;
			
			public const int LogIn_ResetPassword = 2131689539;
			
			public const int LogIn_ResetPasswordError = 2131689540;
			
			public const int LogIn_Title = 2131689541;
			
			public const int LogIn_UnknownError = 2131689542;
			
			public const int LogIn_Username = 2131689543;
			
			public const int LogOut_Message = 2131689544;
			
			public const int LogOut_Title = 2131689545;
			
			public const int Menu_Cart = 2131689546;
			
			public const int Menu_Catalog = 2131689547;
			
			public const int Menu_Disclaimer = 2131689548;
			
			public const int Menu_Home = 2131689549;
			
			public const int Menu_LogOut = 2131689550;
			
			public const int Menu_Orders = 2131689551;
			
			public const int Menu_Profile = 2131689552;
			
			public const int Menu_Tickets = 2131689553;
			
			public const int mtrl_chip_close_icon_content_description = 2131689790;
			
			public const int MyProfile_Title = 2131689554;
			
			public const int NavHeader_Anonymous = 2131689555;
			
			public const int NavHeader_DefaultProfile = 2131689556;
			
			public const int NetworkError = 2131689557;
			
			public const int No = 2131689558;
			
			public const int Ok = 2131689559;
			
			public const int OrdersItem_Invoice = 2131689560;
			
			public const int Orders_Empty = 2131689561;
			
			public const int Orders_Loading = 2131689562;
			
			public const int Orders_LoadingError = 2131689563;
			
			public const int Orders_Title = 2131689564;
			
			public const int password_toggle_content_description = 2131689791;
			
			public const int path_password_eye = 2131689792;
			
			public const int path_password_eye_mask_strike_through = 2131689793;
			
			public const int path_password_eye_mask_visible = 2131689794;
			
			public const int path_password_strike_through = 2131689795;
			
			public const int PaymentMean_DeleteCardConfirmation = 2131689565;
			
			public const int PaymentMean_DoNotSaveCard = 2131689566;
			
			public const int PaymentMean_Info = 2131689567;
			
			public const int PaymentMean_RedirectMsg = 2131689568;
			
			public const int PaymentMean_RedirectTitle = 2131689569;
			
			public const int PaymentMean_SaveCard = 2131689570;
			
			public const int PaymentMean_SaveCardProposition = 2131689571;
			
			public const int PaymentMean_SaveOtherCardMessage = 2131689572;
			
			public const int PaymentMean_Title = 2131689573;
			
			public const int PaymentMean_UseOtherCard = 2131689574;
			
			public const int PaymentMean_UseSavedCard = 2131689575;
			
			public const int Payment_EmptyMessage = 2131689576;
			
			public const int Payment_Error = 2131689577;
			
			public const int Payment_Loading = 2131689578;
			
			public const int Payment_Title = 2131689579;
			
			public const int PhoneActivation_Blacklisted = 2131689580;
			
			public const int PhoneActivation_Info = 2131689581;
			
			public const int PhoneActivation_Loading = 2131689582;
			
			public const int PhoneActivation_Next = 2131689583;
			
			public const int PhoneActivation_SmsNotSend = 2131689584;
			
			public const int PhoneActivation_Title = 2131689585;
			
			public const int PhoneActivation_WrongNumber = 2131689586;
			
			public const int PhoneCodes_SearchHint = 2131689587;
			
			public const int PhoneCodes_Title = 2131689588;
			
			public const int ProductDetail_Description = 2131689589;
			
			public const int ProductDetail_Profiles = 2131689590;
			
			public const int ProgressLoading = 2131689591;
			
			public const int PurchaseCompleted_BackToCart = 2131689592;
			
			public const int PurchaseCompleted_CancelInfo = 2131689593;
			
			public const int PurchaseCompleted_DownloadInvoice = 2131689594;
			
			public const int PurchaseCompleted_ErrorInfo = 2131689595;
			
			public const int PurchaseCompleted_Info = 2131689596;
			
			public const int PurchaseCompleted_Invoice = 2131689597;
			
			public const int PurchaseCompleted_LoadTicket = 2131689598;
			
			public const int PurchaseCompleted_PaymentCanceledTitle = 2131689599;
			
			public const int PurchaseCompleted_PaymentRefusedTitle = 2131689600;
			
			public const int PurchaseCompleted_ShowInvoices = 2131689601;
			
			public const int PurchaseCompleted_ShowTickets = 2131689602;
			
			public const int PurchaseCompleted_Title = 2131689603;
			
			public const int Purchase_CardNumberLabel = 2131689604;
			
			public const int Purchase_CardTypeLabel = 2131689605;
			
			public const int Purchase_CvvLabel = 2131689606;
			
			public const int Purchase_ExpirationLabel = 2131689607;
			
			public const int Purchase_Mail = 2131689608;
			
			public const int Purchase_MonthHint = 2131689609;
			
			public const int Purchase_NameLabel = 2131689610;
			
			public const int Purchase_PaymentError = 2131689611;
			
			public const int Purchase_PaymentTechnicalError = 2131689612;
			
			public const int Purchase_ProductsOutOfSale = 2131689613;
			
			public const int Purchase_Purchase = 2131689614;
			
			public const int Purchase_Save = 2131689615;
			
			public const int Purchase_Terms = 2131689616;
			
			public const int Purchase_Title = 2131689617;
			
			public const int Purchase_YearHint = 2131689618;
			
			public const int ResetPassword_Email = 2131689619;
			
			public const int ResetPassword_EmailNotFound = 2131689620;
			
			public const int ResetPassword_InvalidParameter = 2131689621;
			
			public const int ResetPassword_Loading = 2131689622;
			
			public const int ResetPassword_MultipleEmail = 2131689623;
			
			public const int ResetPassword_ResetError = 2131689624;
			
			public const int ResetPassword_ResetPassword = 2131689625;
			
			public const int ResetPassword_Success = 2131689626;
			
			public const int ResetPassword_Title = 2131689627;
			
			public const int Retry = 2131689628;
			
			public const int search_menu_title = 2131689796;
			
			public const int SendUsername_Email = 2131689629;
			
			public const int SendUsername_EmailNotFound = 2131689630;
			
			public const int SendUsername_InvalidParameter = 2131689631;
			
			public const int SendUsername_Loading = 2131689632;
			
			public const int SendUsername_MultipleEmail = 2131689633;
			
			public const int SendUsername_ResetError = 2131689634;
			
			public const int SendUsername_SendUsername = 2131689635;
			
			public const int SendUsername_Success = 2131689636;
			
			public const int SendUsername_Title = 2131689637;
			
			public const int SignUpAsk_LogIn = 2131689638;
			
			public const int SignUpAsk_Pros = 2131689639;
			
			public const int SignUpAsk_SignUp = 2131689640;
			
			public const int SignUpAsk_SkipError = 2131689641;
			
			public const int SignUpAsk_SkipLoading = 2131689642;
			
			public const int SignUpAsk_Title = 2131689643;
			
			public const int SignUp_Address = 2131689644;
			
			public const int SignUp_AddressHeading = 2131689645;
			
			public const int SignUp_Birthdate = 2131689646;
			
			public const int SignUp_City = 2131689647;
			
			public const int SignUp_Country = 2131689648;
			
			public const int SignUp_ErrorAcceptedConditions = 2131689649;
			
			public const int SignUp_ErrorDuplicateEmail = 2131689650;
			
			public const int SignUp_ErrorDuplicateUserName = 2131689651;
			
			public const int SignUp_ErrorInvalidBirthDate = 2131689652;
			
			public const int SignUp_ErrorInvalidEmail = 2131689653;
			
			public const int SignUp_ErrorInvalidLogin = 2131689654;
			
			public const int SignUp_ErrorInvalidPassword = 2131689655;
			
			public const int SignUp_ErrorInvalidUserName = 2131689656;
			
			public const int SignUp_ErrorMissingEmail = 2131689657;
			
			public const int SignUp_ErrorMissingFirstName = 2131689658;
			
			public const int SignUp_ErrorMissingLastName = 2131689659;
			
			public const int SignUp_ErrorMissingParameter = 2131689660;
			
			public const int SignUp_ErrorMissingPassword = 2131689661;
			
			public const int SignUp_ErrorMissingPassword2 = 2131689662;
			
			public const int SignUp_ErrorMissingUserName = 2131689663;
			
			public const int SignUp_ErrorPasswordDiscrepancy = 2131689664;
			
			public const int SignUp_FirstName = 2131689665;
			
			public const int SignUp_LastName = 2131689666;
			
			public const int SignUp_LoadingProfiles = 2131689667;
			
			public const int SignUp_Login = 2131689668;
			
			public const int SignUp_LoginHeading = 2131689669;
			
			public const int SignUp_Mail = 2131689670;
			
			public const int SignUp_MandatoryFields = 2131689671;
			
			public const int SignUp_OtherHeading = 2131689672;
			
			public const int SignUp_OtpErrorMsg = 2131689673;
			
			public const int SignUp_Password = 2131689674;
			
			public const int SignUp_PasswordAgain = 2131689675;
			
			public const int SignUp_PaymentHeading = 2131689676;
			
			public const int SignUp_PersonalHeading = 2131689677;
			
			public const int SignUp_Phone = 2131689678;
			
			public const int SignUp_ProfileHeading = 2131689679;
			
			public const int SignUp_PromotionalHeading = 2131689680;
			
			public const int SignUp_PromotionalMail = 2131689681;
			
			public const int SignUp_PromotionalSms = 2131689682;
			
			public const int SignUp_Save = 2131689683;
			
			public const int SignUp_SecretAnswer = 2131689684;
			
			public const int SignUp_SecretQuestion = 2131689685;
			
			public const int SignUp_SeeTermsAndConditions = 2131689686;
			
			public const int SignUp_Skip = 2131689687;
			
			public const int SignUp_Terms = 2131689688;
			
			public const int SignUp_TermsHeading = 2131689689;
			
			public const int SignUp_Title = 2131689690;
			
			public const int SignUp_Username = 2131689691;
			
			public const int SignUp_ZipCode = 2131689692;
			
			public const int Skip = 2131689693;
			
			public const int SplashScreen_Loading = 2131689694;
			
			public const int status_bar_notification_info_overflow = 2131689797;
			
			public const int TermsOfSale_Error = 2131689695;
			
			public const int TermsOfSale_Loading = 2131689696;
			
			public const int TermsOfSale_Title = 2131689697;
			
			public const int TicketDetails_Activated = 2131689698;
			
			public const int TicketDetails_Blacklisted = 2131689699;
			
			public const int TicketDetails_Canceled = 2131689700;
			
			public const int TicketDetails_Count = 2131689701;
			
			public const int TicketDetails_Expired = 2131689702;
			
			public const int TicketDetails_ExpiredSince = 2131689703;
			
			public const int TicketDetails_OutOfDate = 2131689704;
			
			public const int TicketDetails_OutOfDateSince = 2131689705;
			
			public const int TicketDetails_RecentlyUsed = 2131689706;
			
			public const int TicketDetails_Remaining = 2131689707;
			
			public const int TicketDetails_Revalidate = 2131689708;
			
			public const int TicketDetails_RevalidateLoading = 2131689709;
			
			public const int TicketDetails_StartingDateLabel = 2131689710;
			
			public const int TicketDetails_StartingTimeLabel = 2131689711;
			
			public const int TicketDetails_Title = 2131689712;
			
			public const int TicketQrCode_Remaining = 2131689713;
			
			public const int TicketQrCodes_Title = 2131689714;
			
			public const int TicketsItem_InvalidityBlacklisted = 2131689715;
			
			public const int TicketsItem_InvalidityCanceled = 2131689716;
			
			public const int TicketsItem_InvalidityExpired = 2131689717;
			
			public const int TicketsItem_RemainingLabel = 2131689718;
			
			public const int TicketsItem_Validity = 2131689719;
			
			public const int Tickets_ActivatedTitle = 2131689720;
			
			public const int Tickets_BuyTicket = 2131689721;
			
			public const int Tickets_Empty = 2131689722;
			
			public const int Tickets_IdleTitle = 2131689723;
			
			public const int Tickets_Loading = 2131689724;
			
			public const int Tickets_LoadingError = 2131689725;
			
			public const int Tickets_Title = 2131689726;
			
			public const int Tickets_UsedTitle = 2131689727;
			
			public const int UnknownError = 2131689728;
			
			public const int ValidateTicketCount_Info = 2131689729;
			
			public const int ValidateTicketCount_Ok = 2131689730;
			
			public const int ValidateTicketCount_Title = 2131689731;
			
			public const int ValidateTicket_ErrorBadStatus = 2131689732;
			
			public const int ValidateTicket_ErrorBeforeStartingDate = 2131689733;
			
			public const int ValidateTicket_ErrorMaxConnectionsExceeded = 2131689734;
			
			public const int ValidateTicket_ErrorNoMoreTokens = 2131689735;
			
			public const int ValidateTicket_ErrorNoTokenGiven = 2131689736;
			
			public const int ValidateTicket_Loading = 2131689737;
			
			public const int ValidateTicket_Title = 2131689738;
			
			public const int ValidateTicket_ValidateTicket = 2131689739;
			
			public const int ValidateTicket_Warning = 2131689740;
			
			public const int Warning = 2131689741;
			
			public const int Yes = 2131689742;
			
			public const int AccessEnter_ImplicitAccessNotEnabled = 2131689798;
			
			public const int APP_GenericError = 2131689799;
			
			public const int app_name = 2131689800;
			
			public const int CheckOldUser_AttemptingLoginMessage = 2131689801;
			
			public const int CheckOldUser_InitStoreConfigurationErrorMessage = 2131689802;
			
			public const int CodeVerification_ErrorMessage = 2131689803;
			
			public const int CodeVerification_ErrorMessageCodeExpired = 2131689804;
			
			public const int CodeVerification_ErrorMessageCodeRequestBlacklisted = 2131689805;
			
			public const int CodeVerification_ErrorMessageMaxCodesExceeded = 2131689806;
			
			public const int CodeVerification_ErrorMessageMaxPvLoginsExceeded = 2131689807;
			
			public const int CodeVerification_WaitForRequest = 2131689808;
			
			public const int CodeVerification_WaitForValidation = 2131689809;
			
			public const int Common_Error_General = 2131689810;
			
			public const int Common_Error_Network = 2131689811;
			
			public const int Common_OK = 2131689812;
			
			public const int Common_Success_Title = 2131689813;
			
			public const int Common_Title_Loading = 2131689814;
			
			public const int EnterDni_ErrorDialogTitle = 2131689815;
			
			public const int error = 2131689816;
			
			public const int Error_AccessDenied_Message = 2131689817;
			
			public const int Error_AccessDenied_Title = 2131689818;
			
			public const int Error_Default = 2131689819;
			
			public const int error_gettingProfil = 2131689820;
			
			public const int Error_InvalidCode = 2131689821;
			
			public const int Error_InvalidEmail = 2131689822;
			
			public const int Error_InvalidPassword = 2131689823;
			
			public const int Error_InvalidPhoneNumber = 2131689824;
			
			public const int error_invalidTicketProductSelected = 2131689825;
			
			public const int Error_LoggingOut = 2131689826;
			
			public const int Error_NetworkConnectionMissing = 2131689827;
			
			public const int Error_NetworkConnectionMissing_Title = 2131689828;
			
			public const int error_NetworkError = 2131689829;
			
			public const int Error_NoCodeEntered = 2131689830;
			
			public const int Error_NoInternet = 2131689831;
			
			public const int Error_NoPasswordEntered = 2131689832;
			
			public const int Error_NoPhoneNumberEntered = 2131689833;
			
			public const int error_NotEnoughtTicket = 2131689834;
			
			public const int Error_PaymentPageLoading = 2131689835;
			
			public const int Error_PhoneNumberNotFound = 2131689836;
			
			public const int Error_PreviousDayTicket = 2131689837;
			
			public const int error_ProductMaxSaleNumberReached = 2131689838;
			
			public const int error_productValidationEnded = 2131689839;
			
			public const int error_RFIDValidation = 2131689840;
			
			public const int Error_TicketAlreadyValidated = 2131689841;
			
			public const int error_TicketDeadlinePassed = 2131689842;
			
			public const int error_ProductNotYetOnSale = 2131689925;
			
			public const int Error_TicketExpired = 2131689843;
			
			public const int error_ticketValidationDenied = 2131689844;
			
			public const int error_ticketValidationEnded = 2131689845;
			
			public const int Error_Title = 2131689846;
			
			public const int error_unknown = 2131689847;
			
			public const int Error_WrongDevice = 2131689848;
			
			public const int Error_WrongTicketType = 2131689849;
			
			public const int ErrorType_GenericError = 2131689850;
			
			public const int ErrorType_NotConnected = 2131689851;
			
			public const int lbl_cart_title = 2131689852;
			
			public const int lbl_catalog_title = 2131689853;
			
			public const int lbl_expired_on_ = 2131689854;
			
			public const int lbl_home_title = 2131689855;
			
			public const int lbl_loading_catalog = 2131689856;
			
			public const int lbl_no_catalog = 2131689857;
			
			public const int lbl_no_catalog_message = 2131689858;
			
			public const int lbl_ticket_details_product_end = 2131689859;
			
			public const int lbl_ticket_details_time_below_30 = 2131689860;
			
			public const int lbl_ticket_details_time_end = 2131689861;
			
			public const int lbl_ticket_details_time_not_valid = 2131689862;
			
			public const int lbl_ticket_validated_on = 2131689863;
			
			public const int lbl_time_remaining = 2131689864;
			
			public const int LoginView_AccountLocked_Message = 2131689865;
			
			public const int LoginView_LoginInProgress_Message = 2131689866;
			
			public const int LoginView_WrongLogin_Message = 2131689867;
			
			public const int LoginView_WrongPassword_Message = 2131689868;
			
			public const int menu_my_account = 2131689869;
			
			public const int menu_orders = 2131689870;
			
			public const int MobilityScript_NotRegisterParticipant = 2131689871;
			
			public const int NewOrderError_Title = 2131689872;
			
			public const int nss1_archive = 2131689873;
			
			public const int nss1_order_description = 2131689874;
			
			public const int nuts1_error_email = 2131689875;
			
			public const int nuts1_error_email_format = 2131689876;
			
			public const int nuts1_error_email_invalid = 2131689877;
			
			public const int nuts1_error_email_missing_character = 2131689878;
			
			public const int nuts1_error_invalid_name = 2131689879;
			
			public const int nuts1_error_invalid_surname = 2131689880;
			
			public const int nuts1_error_name = 2131689881;
			
			public const int nuts1_error_report_problem = 2131689882;
			
			public const int nuts1_error_signup = 2131689883;
			
			public const int nuts1_error_signup_info = 2131689884;
			
			public const int nuts1_error_surname = 2131689885;
			
			public const int nuts1_mytickets = 2131689886;
			
			public const int OK = 2131689887;
			
			public const int PaiementIncomplete_text = 2131689888;
			
			public const int PasswordExpiredMessage_Label = 2131689889;
			
			public const int PasswordExpiredTitle_Label = 2131689890;
			
			public const int Payment_LoadingMessage1 = 2131689891;
			
			public const int PendingTransactionCompleted_Title = 2131689892;
			
			public const int PleaseWait = 2131689893;
			
			public const int PleaseWaitView_Text = 2131689894;
			
			public const int PurchaseConfirmation_Message = 2131689895;
			
			public const int PurchaseConfirmation_Title = 2131689896;
			
			public const int ResidualAmountTransactionCompleted_Title = 2131689897;
			
			public const int SignUp_ErrorEmailIncorrect = 2131689898;
			
			public const int SignUp_ErrorEmailInUse = 2131689899;
			
			public const int SignUp_ErrorEmailRequired = 2131689900;
			
			public const int SignUp_ErrorPasswordConfirmation = 2131689901;
			
			public const int SignUp_ErrorPasswordConfirmationRequired = 2131689902;
			
			public const int SignUp_ErrorPasswordRequired = 2131689903;
			
			public const int SignUp_ErrorPasswordSize = 2131689904;
			
			public const int SignUp_ErrorPhoneIncorrect = 2131689905;
			
			public const int SignUp_ErrorPhoneInUse = 2131689906;
			
			public const int SignUp_ErrorPhoneRequired = 2131689907;
			
			public const int SignUp_ErrorPrivacyPolicyNotAccepted = 2131689908;
			
			public const int SignUp_ErrorTermsAndConditionsNotAccepted = 2131689909;
			
			public const int SignUp_ErrorUserLastNameRequired = 2131689910;
			
			public const int SignUp_ErrorUserNameRequired = 2131689911;
			
			public const int SignUp_PasswordRulesTitle = 2131689912;
			
			public const int SignUp_WrongImplicitData = 2131689913;
			
			public const int ticket_status_autoEnded = 2131689914;
			
			public const int ticket_status_enabled = 2131689915;
			
			public const int ticket_status_expired = 2131689916;
			
			public const int ticket_status_registered = 2131689917;
			
			public const int ticket_status_running = 2131689918;
			
			public const int ticket_status_useExpired = 2131689919;
			
			public const int TicketDetails_LoadingMessage = 2131689920;
			
			public const int TransactionCompleted_Title = 2131689921;
			
			public const int WarningCard_Title = 2131689922;
			
			public const int WarningCardDelete_Message = 2131689923;
			
			public const int WarningCardOverwrite_Message = 2131689924;
			
			public const int Menu_LogIn = 2131689926;
			
			public const int Menu_LogOutNow = 2131689927;
			public const int Error_ValidationBeforeStartingDate = 2131689928;
			
			public const int Error_MaxConnectionsAllowed = 2131689929;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
