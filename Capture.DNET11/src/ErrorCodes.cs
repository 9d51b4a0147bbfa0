/*
 * Defines a flat table of named error codes for the capture components. Every code is a negative
 * int held in a public const field, and the class has no methods, no instance state and no
 * required order of use. Codes are grouped into numeric blocks, mostly one per name prefix.
 * Several blocks open with a _START value, and some close with an _END value, so the pair bounds
 * the block. ComVisible(false) keeps the class out of COM type export, so only managed code sees
 * these names. C# copies const values into each consuming assembly at compile time, so renumbering
 * a code here reaches a consumer only once that consumer is rebuilt.
 */
using System;

namespace Capture.DNET11
{
	//
	// RESPONSIBILITY: Maintain a mapping between error codes and more readable textual descriptions of those errors.
	//
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class ErrorCodes
	{
		/// <summary>
		/// This is the only code between -1 and -99, and it lies outside every headed block, so a
		/// range test for a single component never matches it. No constant in the class is zero or
		/// positive, so a zero or positive result never equals any of these codes.
		/// </summary>
		public const int ERROR_UNKNOWN =											-1;

		//
		// NOTE: Each library will have their own section of error codes
		//

		// 
		// Assigned Range: -100 -> -199
		//
		public const int ERROR_XMLUTIL_START =										-100;
		/// <summary>
		/// The XMLUTIL header spans -100 to -199, but its entries stop at -146 because the
		/// -150..-165 block further down is carved from the same span. New XMLUTIL codes therefore
		/// fit without landing on an existing value only at -147..-149 or -166..-199.
		/// ERROR_XMLUTIL_START (-100) is itself a usable code, not just a marker.
		/// </summary>
		public const int ERROR_XMLUTIL_TESTME =										-101;
		public const int ERROR_XMLUTIL_STREAM_HANDLE_IS_NULL =						-102;
		public const int ERROR_XMLUTIL_NODE_NAME_IS_NULL =							-103;
		public const int ERROR_XMLUTIL_TARGET_BUFFER_IS_NULL =						-104;
		public const int ERROR_XMLUTIL_TARGET_BUFFERSIZE_IS_SMALL =					-105;
		public const int ERROR_XMLUTIL_STL_ERROR =									-106;
		public const int ERROR_XMLUTIL_LIBLOADFAILURE	=							-107;
		public const int ERROR_XMLUTIL_FUNCTIONNOTFOUND	=							-108;
		public const int ERROR_XMLUTIL_GETMODULEHANDLEFAILURE =						-109;
		public const int ERROR_XMLUTIL_MALLOCFAILURE =								-110;
		public const int ERROR_XMLUTIL_REALLOCFAILURE =								-111;
		public const int ERROR_XMLUTIL_NULL_STREAM_CALC =							-112;
		public const int ERROR_XMLUTIL_NULL_STREAMSIZE_CALC =						-113;
		public const int ERROR_XMLUTIL_NULL_STREAM_WTTXT =							-114;
		/// <summary>
		/// -115 has no constant and no Removed marker, so the run jumps from -114 to -116, and -117
		/// just below is marked Removed.
		/// </summary>
		public const int ERROR_XMLUTIL_NULL_STREAM_RESSTRM =						-116;
			// Removed -117
		public const int ERROR_XMLUTIL_NULL_STREAM_WTAG =							-118;
		/// <summary>
		/// From -118 to -131, neighbouring codes come in pairs that share an operation suffix and
		/// differ in the first part. For example, -118 and -119 both end in _WTAG, and -130 and
		/// -131 both end in _WETAG. Pair members are adjacent, so a third code for the same suffix
		/// has to go to the next free number rather than beside its siblings.
		/// </summary>
		public const int ERROR_XMLUTIL_NULL_TAG_WTAG =								-119;
		public const int ERROR_XMLUTIL_NULL_STREAM_WBTAG =							-120;
		public const int ERROR_XMLUTIL_NULL_TAG_WBTAG =								-121;
		public const int ERROR_XMLUTIL_NULL_STREAM_COPY =							-122;
		public const int ERROR_XMLUTIL_NULL_STREAM_WUTTXT =							-123;
		public const int ERROR_XMLUTIL_NULL_ETAG_WVNODE =							-124;
		public const int ERROR_XMLUTIL_NULL_BTAG_WVNODE =							-125;
		public const int ERROR_XMLUTIL_NULL_STREAM_WVNODE =							-126;
		public const int ERROR_XMLUTIL_NULL_ETAG_WTVNODE =							-127;
		public const int ERROR_XMLUTIL_NULL_BTAG_WTVNODE =							-128;
		public const int ERROR_XMLUTIL_NULL_STREAM_WTVNODE =						-129;
		public const int ERROR_XMLUTIL_NULL_TAG_WETAG =								-130;
		public const int ERROR_XMLUTIL_NULL_STREAM_WETAG =							-131;
		public const int ERROR_XMLUTIL_NULL_STREAM_COPYBUFTOSTREAM =				-132;
        /// <summary>
        /// From -133 to -146, each operation suffix starts with its NULL_READER code, as in -137
        /// NULL_READER_NODETYPE followed by -138. The NODENAME and NODEVALUE groups each run four
        /// deep, at -139..-142 and -143..-146, and each ends in a COPYFAILED code.
        /// </summary>
        public const int ERROR_XMLUTIL_NULL_READER_CREATEXMLREADER =                -133;
        public const int ERROR_XMLUTIL_NULL_XMLTEXT_CREATEXMLREADER =               -134;
        public const int ERROR_XMLUTIL_NULL_READER_READNEXTNODE =                   -135;
        public const int ERROR_XMLUTIL_NULL_NEXTNODEREAD_READNEXTNODE =             -136;
        public const int ERROR_XMLUTIL_NULL_READER_NODETYPE =                       -137;
        public const int ERROR_XMLUTIL_NULL_NODETYPE_NODETYPE =                     -138;
        public const int ERROR_XMLUTIL_NULL_READER_NODENAME =                       -139;
        public const int ERROR_XMLUTIL_NULL_NODENAME_NODENAME =                     -140;
        public const int ERROR_XMLUTIL_NULL_NODENAMESIZE_NODENAME =                 -141;
        public const int ERROR_XMLUTIL_COPYFAILED_NODENAME =                        -142;
        public const int ERROR_XMLUTIL_NULL_READER_NODEVALUE =                      -143;
        public const int ERROR_XMLUTIL_NULL_NODENAME_NODEVALUE =                    -144;
        public const int ERROR_XMLUTIL_NULL_NODENAMESIZE_NODEVALUE =                -145;
        public const int ERROR_XMLUTIL_COPYFAILED_NODEVALUE =                       -146;

		// 
		// Assigned Range: -150 -> -165
		// 
		public const int ERROR_ACCESSIBLECAPTURE_WRITECTRLINFO_NULL_STREAM =		-150;
		/// <summary>
		/// This block fills its header -150..-165 except for -158, which is marked Removed, so 15
		/// of the 16 numbers are defined. The whole span also lies inside XMLUTIL's -100..-199
		/// header. A range test such as -165 &lt;= v &lt;= -150 therefore cannot by itself tell the
		/// two prefixes apart; only the name of the matching constant does.
		/// </summary>
		public const int ERROR_ACCESSIBLECAPTURE_WRITECTRLINFO_NULL_CTRLINFO =		-151;
		public const int ERROR_ACCESSIBLECAPTURE_CAPCTRLINFOHWND_NULL_HWND =		-152;
		public const int ERROR_ACCESSIBLECAPTURE_CAPCTRLINFOHWND_NULL_CTRLINFO =    -153;
		public const int ERROR_ACCESSIBLECAPTURE_GETMODULEHANDLEFAILURE =			-154;
		public const int ERROR_ACCESSIBLECAPTURE_LIBLOADFAILURE =					-155;
		public const int ERROR_ACCESSIBLECAPTURE_FUNCTIONNOTFOUND =					-156;
		public const int ERROR_ACCESSIBLECAPTURE_UNEXPECTEDNULLPARAMETER =          -157;
		// Removed -158
		public const int ERROR_ACCESSIBLECAPTURE_PUTVALUENOTIMPL =					-159;
		public const int ERROR_ACCESSIBLECAPTURE_DODEFACTIONNOTIMPL =				-160;
		public const int ERROR_ACCESSIBLECAPTURE_PUTNAMEFAIL =						-161;
		public const int ERROR_ACCESSIBLECAPTURE_PUTVALUEFAIL =						-162;
		public const int ERROR_ACCESSIBLECAPTURE_DODEFACTIONFAIL =					-163;
		public const int ERROR_ACCESSIBLECAPTURE_PUTNAMENOCHANGE =					-164;
		public const int ERROR_ACCESSIBLECAPTURE_PUTVALUENOCHANGE =					-165;

		//
		// Assigned Range: -200 -> -299
		//
		public const int ERROR_DNETCAPTURE_ISNETCONTROL_EXCEPTION =					-200;
		/// <summary>
		/// DNETCAPTURE codes run from -200 to -217, and the -230..-249 wrapper block sits inside
		/// the same -200..-299 header. The numbers left for this prefix are therefore -218..-229
		/// and -250..-299. -208 to -211 are marked Removed and have no constant.
		/// </summary>
		public const int ERROR_DNETCAPTURE_CAPTURENETCONTROL_EXCEPTION =			-201;
		public const int ERROR_DNETCAPTURE_WRITENETCONTROL_EXCEPTION =				-202;
		public const int ERROR_DNETCAPTURE_TRYSETSUBMENU_EXCEPTION =				-203;
		public const int ERROR_DNETCAPTURE_DELETENETCONTROL_EXCEPTION =				-204;
		public const int ERROR_DNETCAPTURE_CLEANUPUNREF_EXCEPTION =					-205;
		public const int ERROR_DNETCAPTURE_SPYCONFIGPROPS_EXCEPTION =				-206;
		public const int ERROR_DNETCAPTURE_WRITECONTROLHTML_EXCEPTION =				-207;
		// Removed -208
		// Removed -209
		// Removed -210
		// Removed -211
		public const int ERROR_NETSPY_FACADENOTFOUND_EXCEPTION =					-212;
		/// <summary>
		/// -212 carries the NETSPY prefix but sits among the DNETCAPTURE numbers. A search by
		/// prefix misses it, while a numeric test over -200..-217 includes it.
		/// </summary>
		public const int ERROR_DNETCAPTURE_DNETINVOCATION_EXCEPTION =				-213;
		public const int ERROR_DNETCAPTURE_DNETINVOCATION_PROPNOTFOUND =			-214;
		public const int ERROR_DNETCAPTURE_DNETINVOCATION_METHODNOTFOUND =			-215;
		public const int ERROR_DNETCAPTURE_CAPTURENETCONTROL_NULLCONTROL =			-216;
		public const int ERROR_DNETCAPTURE_POSTPROCESSNETCONTROL_EXCEPTION =		-217;

		// 
		// Assigned Range: -230 -> -249
		//
		public const int ERROR_DNETCAPTUREWRAPPER_CAPINIT_NULL_DLLPATH =			-230;
		/// <summary>
		/// The wrapper block uses all 20 numbers from -230 to -249, so no slot is left inside its
		/// header for another wrapper code. Several wrapper names echo DNETCAPTURE ones under a
		/// different value, such as -241 ISNETCTRL_EXCEPTION beside -200 ISNETCONTROL_EXCEPTION.
		/// The two are therefore not interchangeable in a comparison.
		/// </summary>
		public const int ERROR_DNETCAPTUREWRAPPER_CAPNETCTRL_NULL_CONTROLHANDLE =	-231;
		public const int ERROR_DNETCAPTUREWRAPPER_WRITENETCTRL_NULL_CONTROLHANDLE =	-232;
		public const int ERROR_DNETCAPTUREWRAPPER_CAPINIT_EXCEPTION =				-233;
		public const int ERROR_DNETCAPTUREWRAPPER_CAPNETCTRL_EXCEPTION =			-234;
		public const int ERROR_DNETCAPTUREWRAPPER_WRTNETCTRL_EXCEPTION =			-235;
		public const int ERROR_DNETCAPTUREWRAPPER_TRYSETSUBMENU_EXCEPTION =			-236;
		public const int ERROR_DNETCAPTUREWRAPPER_TRYSETSUBMENU_NULL_CONTROLHANDLE =-237;
		public const int ERROR_DNETCAPTUREWRAPPER_TRYSETSUBMENU_NULL_CTRLID =		-238;
		public const int ERROR_DNETCAPTUREWRAPPER_DELNETCTRL_EXCEPTION =			-239;
		public const int ERROR_DNETCAPTUREWRAPPER_CLEANUPUNREF_EXCEPTION =			-240;
		public const int ERROR_DNETCAPTUREWRAPPER_ISNETCTRL_EXCEPTION =				-241;
		public const int ERROR_DNETCAPTUREWRAPPER_ISNETCTRL_NULL_ISNETCTRL =		-242;
		public const int ERROR_DNETCAPTUREWRAPPER_GIT_UNREGISTERED =				-243;
		public const int ERROR_DNETCAPTUREWRAPPER_GIT_GETERROR =					-244;
		public const int ERROR_DNETCAPTUREWRAPPER_CAPINIT_CREATEMODULE =			-245;
		public const int ERROR_DNETCAPTUREWRAPPER_POSTPROCESSNETCTRL_NULL_CONTROLHANDLE = -246;
		public const int ERROR_DNETCAPTUREWRAPPER_POSTPROCESSNETCTRL_EXCEPTION =        -247;
		public const int ERROR_DNETCAPTUREWRAPPER_NOTINSTALLEDINAPPDOMAIN =         -248;
		public const int ERROR_DNETCAPTUREWRAPPER_CAPNETCTRL_OWNERNOTFOUND =		-249;



		/// <summary>
		/// The CCMD block has no range header. Its values run from this -300 start to -342, and the
		/// next block begins at -400, so -343..-399 have no constant. The start value is a code in
		/// its own right.
		/// </summary>
		public const int ERROR_CCMD_START =											-300;
		/// <summary>
		/// The five SET commands from -301 to -315 each take three consecutive codes, in the order
		/// RANGE, UNKNOWN, ARGS. Counting commands from zero in listing order, command k starts at
		/// -301 - 3k. SETTIME is k = 3, so its codes are -310, -311 and -312, matching the
		/// constants below.
		/// </summary>
		public const int ERROR_CCMD_SETDATE_RANGE =									-301;
		public const int ERROR_CCMD_SETDATE_UNKNOWN =								-302;
		public const int ERROR_CCMD_SETDATE_ARGS =									-303;
		public const int ERROR_CCMD_SETDATERANGE_RANGE =							-304;
		public const int ERROR_CCMD_SETDATERANGE_UNKNOWN =							-305;
		public const int ERROR_CCMD_SETDATERANGE_ARGS =								-306;
		public const int ERROR_CCMD_SETDATETIME_RANGE =								-307;
		public const int ERROR_CCMD_SETDATETIME_UNKNOWN =							-308;
		public const int ERROR_CCMD_SETDATETIME_ARGS =								-309;
		public const int ERROR_CCMD_SETTIME_RANGE =									-310;
		public const int ERROR_CCMD_SETTIME_UNKNOWN =								-311;
		public const int ERROR_CCMD_SETTIME_ARGS =									-312;
		public const int ERROR_CCMD_SETVALUE_RANGE =								-313;
		public const int ERROR_CCMD_SETVALUE_UNKNOWN =								-314;
		public const int ERROR_CCMD_SETVALUE_ARGS =									-315;
		/// <summary>
		/// The three MSAA commands take -316..-324 in groups of three, with NOTIMPL first and
		/// UNKNOWN second. The third slot is NOCHANGE for SETNAME and SETVALUE, but NOSNAPSHOT for
		/// DEFACTION at -324.
		/// </summary>
		public const int ERROR_CCMD_MSAASETNAME_NOTIMPL =							-316;
		public const int ERROR_CCMD_MSAASETNAME_UNKNOWN =							-317;
		public const int ERROR_CCMD_MSAASETNAME_NOCHANGE =							-318;
		public const int ERROR_CCMD_MSAASETVALUE_NOTIMPL =							-319;
		public const int ERROR_CCMD_MSAASETVALUE_UNKNOWN =							-320;
		public const int ERROR_CCMD_MSAASETVALUE_NOCHANGE =							-321;
		public const int ERROR_CCMD_MSAADEFACTION_NOTIMPL =							-322;
		public const int ERROR_CCMD_MSAADEFACTION_UNKNOWN =							-323;
		public const int ERROR_CCMD_MSAADEFACTION_NOSNAPSHOT =						-324;
		/// <summary>
		/// From -325 on, commands that have an argument code list ARGS before UNKNOWN, such as
		/// SELECT at -325 then -326 and EXPAND at -330 then -331. This is the reverse of the SET
		/// group above. CLICK, SET and CLEAR (-327..-329) have only an UNKNOWN code, and NAVIGATION
		/// lists UNKNOWN (-336) before NULL (-337).
		/// </summary>
		public const int ERROR_CCMD_SELECT_ARGS =									-325;
		public const int ERROR_CCMD_SELECT_UNKNOWN =                            	-326;
		public const int ERROR_CCMD_CLICK_UNKNOWN =									-327;
		public const int ERROR_CCMD_SET_UNKNOWN =									-328;
		public const int ERROR_CCMD_CLEAR_UNKNOWN =									-329;
		public const int ERROR_CCMD_EXPAND_ARGS =									-330;
		public const int ERROR_CCMD_EXPAND_UNKNOWN =								-331;
		public const int ERROR_CCMD_COLLAPSE_ARGS =									-332;
		public const int ERROR_CCMD_COLLAPSE_UNKNOWN =								-333;
		public const int ERROR_CCMD_SCROLLINTOVIEW_ARGS =							-334;
		public const int ERROR_CCMD_SCROLLINTOVIEW_UNKNOWN =						-335;
		public const int ERROR_CCMD_NAVIGATION_UNKNOWN =							-336;
		public const int ERROR_CCMD_NAVIGATION_NULL =								-337;
		public const int ERROR_CCMD_SETTEXT_ARGS =									-338;
		public const int ERROR_CCMD_SETTEXT_UNKNOWN =								-339;
		public const int ERROR_CCMD_SELECTRANGE_ARGS =								-340;
		public const int ERROR_CCMD_SELECTRANGE_UNKNOWN =							-341;
		/// <summary>
		/// -342 is the most negative CCMD value.
		/// </summary>
		public const int ERROR_CCMD_JAVASCRIPTINVOKE_UNKNOWN =						-342;

		//
		// Assigned Ranges: -400 -> -499
		//
		public const int ERROR_FFPROXY_START =										-400;
		/// <summary>
		/// FFPROXY uses -400..-409 of its -400..-499 header: three INIT codes at -401..-403, then
		/// one NOTINITIALIZED code per operation from -404 to -409. SETMAX, FULL, CTRL and HTML
		/// appear at -404..-407 in the same order that FFCAPTURE uses for its
		/// INITIALIZATION_FAILURE codes at -1402..-1405.
		/// </summary>
		public const int ERROR_FFPROXY_INIT_DLLLOAD =								-401;
		public const int ERROR_FFPROXY_INIT_EMPTY_DLLPATH =							-402;
		public const int ERROR_FFPROXY_INIT_NULL_DLLPATH =							-403;
		public const int ERROR_FFPROXY_SETMAX_NOTINITIALIZED =						-404;
		public const int ERROR_FFPROXY_FULL_NOTINITIALIZED =						-405;
		public const int ERROR_FFPROXY_CTRL_NOTINITIALIZED =						-406;
		public const int ERROR_FFPROXY_HTML_NOTINITIALIZED =						-407;
		public const int ERROR_FFPROXY_SUBMENU_NOTINITIALIZED =						-408;
		public const int ERROR_FFPROXY_GETFFVERSION_NOTINITIALIZED =				-409;

		//
		// Assigned Ranges: -500 -> -599
		//
		public const int ERROR_COREMODULE_START =									-500;
		/// <summary>
		/// COREMODULE codes run from -500 to -526, with -513 marked Removed. The STRESS codes at
		/// -550..-557 share this -500..-599 header under another prefix, so -527..-549 and
		/// -558..-599 have no constant.
		/// </summary>
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_MASTERINFO =				-501;
		public const int ERROR_COREMODULE_RESULT_BUFFER_OVERFLOW =					-502;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_PING =					-503;
		public const int ERROR_COREMODULE_STD_ERROR =								-504;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_GETBUFFER =				-505;
		public const int ERROR_COREMODULE_NOBUFFER_DEFINED =						-506;
		public const int ERROR_COREMODULE_NOSENDADDPROCESS =						-507;
		public const int ERROR_COREMODULE_MODULELOADFAILED =						-508;
		public const int ERROR_COREMODULE_NOFUNC =									-509;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_FULLSNAPSHOT =			-510;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_CONTROLSNAPSHOT =		-511;
		public const int ERROR_COREMODULE_NOXMLSTREAM =								-512;
		// Removed -513
		public const int ERROR_COREMODULE_XMLBUFSIZEERROR =							-514;
		public const int ERROR_COREMODULE_NOMEMORY =								-515;
		public const int ERROR_COREMODULE_USERABORT =								-516;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_EXTRACTHTML =			-517;
		public const int ERROR_COREMODULE_NOTEXTSTREAM =							-518;
		public const int ERROR_COREMODULE_INVALID_NUM_SNAPSHOTARGS =				-519;
		public const int ERROR_COREMODULE_SEARCH_TIMEOUT =							-520;
		public const int ERROR_COREMODULE_RESTART_FULLSNAPSHOT =					-521;
		public const int ERROR_COREMODULE_INVALID_CMD_ARGS_UNINJECTWARNING =        -522;
		public const int ERROR_COREMODULE_STRESSMODULE_LOADLIBRARY =                -523;
		public const int ERROR_COREMODULE_STRESSMODULE_GETPROCADDRESS =             -524;
		public const int ERROR_COREMODULE_FIND_STRESS_XML =							-525;
        /// <summary>
        /// -526 is the most negative COREMODULE value. -502 also names a buffer overflow, so the
        /// two are distinct values that a caller has to compare separately.
        /// </summary>
        public const int ERROR_COREMODULE_PROCESSCMD_GETBUFFER_BUFFER_OVERFLOW =    -526;

        /// <summary>
        /// The STRESS codes have no header of their own and sit inside COREMODULE's -500..-599
        /// range, so a range test over -500..-599 is true for them as well.
        /// </summary>
        public const int ERROR_STRESS_CONFIG_PARSE_STRESSTYPE =                     -550;
        public const int ERROR_STRESS_CONFIG_PARSE_INNERTEXT =                      -551;
        public const int ERROR_STRESS_SETCONFIG_NULL_CONFIG =                       -552;
        public const int ERROR_STRESS_INIT_DIRPATH_NULL =                           -553;
        public const int ERROR_STRESS_INIT_DIRPATH_EMPTY =                          -554;
        public const int ERROR_STRESS_CONFIG_NOXMLMODULE =                          -555;
        public const int ERROR_STRESS_CONFIG_UNKNOWN_STRESSTYPE =                   -556;
        public const int ERROR_STRESS_UNABLE_TO_HOOK =                              -557;

		// 
		// Assigned Range: -600 -> -699
		//
		public const int ERROR_CORECLIENT_START =									-600;
		/// <summary>
		/// From -604 to -614, five operations each pair a BADARGS code with a NOSENDMSG code:
		/// INJECTPROCESS, SENDPING, GETBUFFER, FULLSNAP and CONTROLSNAP. SENDPING lists NOSENDMSG
		/// first (-606) and BADARGS second (-607), unlike the other four.
		/// </summary>
		public const int ERROR_CORECLIENT_STL_ERROR =								-601;
		public const int ERROR_CORECLIENT_QUEUE_FAILURE =							-602;
		public const int ERROR_CORECLIENT_NOINJECT =								-603;
		public const int ERROR_CORECLIENT_INJECTPROCESS_BADARGS =					-604;
		public const int ERROR_CORECLIENT_INJECTPROCESS_NOSENDMSG =					-605;
		public const int ERROR_CORECLIENT_SENDPING_NOSENDMSG =						-606;
		public const int ERROR_CORECLIENT_SENDPING_BADARGS =						-607;
		public const int ERROR_CORECLIENT_GETBUFFER_BADARGS =						-608;
		public const int ERROR_CORECLIENT_GETBUFFER_NOSENDMSG =						-609;
		public const int ERROR_CORECLIENT_FULLSNAP_BADARGS =						-610;
		public const int ERROR_CORECLIENT_FULLSNAP_NOSENDMSG =						-611;
		public const int ERROR_CORECLIENT_CONTROLSNAP_BADARGS =						-612;
		/// <summary>
		/// -613 has no constant, so CONTROLSNAP's pair is -612 and -614, and the sequence continues
		/// from -614.
		/// </summary>
		public const int ERROR_CORECLIENT_CONTROLSNAP_NOSENDMSG =					-614;
		public const int ERROR_CORECLIENT_SENDRECORDCMD_BADARGS =					-615;
		public const int ERROR_CORECLIENT_SENDRECORDCMD_FAILURE =					-616;
		public const int ERROR_CORECLIENT_NORUNPROCESS =							-617;
		public const int ERROR_CORECLIENT_BUFFEROVERFLOW =							-618;
		public const int ERROR_CORECLIENT_EXTRACTHTML_BADARGS =						-619;
		public const int ERROR_CORECLIENT_EXTRACTHTML_NOSENDMSG =					-620;
		public const int ERROR_CORECLIENT_NOUNINJECT =								-621;
		public const int ERROR_CORECLIENT_SENDRECORDCMDWITHRSP_BADARGS =			-622;
		public const int ERROR_CORECLIENT_SENDLOADTESTCMD_NOSENDMSG =               -623;
		public const int ERROR_CORECLIENT_GETLOADTESTPOSTDATA_NOSENDMSG =           -624;
        /// <summary>
        /// The four PROCESSLAUNCHER codes at -625..-628 share wording with OOPCAPTUREIPC codes
        /// further down (ALREADY_STARTED -852, STARTIPCSERVER -853, NULL_AVAILABLE_EVENTHANDLE
        /// -850) but carry different values. A comparison therefore has to use the constant with
        /// the matching prefix.
        /// </summary>
        public const int ERROR_CORECLIENT_PROCESSLAUNCHER_ALREADY_STARTED =         -625;
        public const int ERROR_CORECLIENT_PROCESSLAUNCHER_STARTIPCSERVER =          -626;
        public const int ERROR_CORECLIENT_PROCESSLAUNCHER_NULL_PROCESSED_EVENTHANDLE =-627;
        public const int ERROR_CORECLIENT_PROCESSLAUNCHER_NULL_AVAILABLE_EVENTHANDLE =-628;
        public const int ERROR_CORECLIENT_SETSTRESSCFG_NOSENDMSG =                  -629;
        public const int ERROR_CORECLIENT_SETSTRESSCFG_BADARGS =                    -630;
		public const int ERROR_CORECLIENT_FAILEDTOSENDPERFORMSUPPLEMENTALCAPTUREMESSAGE	= -631;
		/// <summary>
		/// -632 and -633 differ only in their TRUE and FALSE suffix. Both are negative like every
		/// other code here, so the sign alone does not separate them. -634..-699 have no constant.
		/// </summary>
		public const int ERROR_CORECLIENT_SHOULDRUNSUPPLEMENTALCAPTURE_TRUE			= -632;
		public const int ERROR_CORECLIENT_SHOULDRUNSUPPLEMENTALCAPTURE_FALSE		= -633;

		//
		// Ranges: -700 -> -799
		//
		public const int ERROR_JOURNAL_START =										-700;
		/// <summary>
		/// The -700..-799 header is split between two prefixes. JOURNAL takes -700..-710 and closes
		/// with ERROR_JOURNAL_END, and CHROMECAPTURE starts one step lower at -711. A journal range
		/// test is therefore -710 &lt;= v &lt;= -700, and -707..-709 lie inside it with no
		/// constant.
		/// </summary>
		public const int ERROR_JOURNAL_RECORD_NOT_STARTED =							-701;
		public const int ERROR_JOURNAL_RECORD_ALREADY_STARTED =						-702;
		public const int ERROR_JOURNAL_NOTIFY_CALLBACK_NOTSET =						-703;
		public const int ERROR_JOURNAL_CANNOT_OPEN_FILE =							-704;
		public const int ERROR_JOURNAL_SYSTEM_ERROR =								-705;
		public const int ERROR_JOURNAL_STEPSWRITE_FAILURE =							-706;
		public const int ERROR_JOURNAL_END =										-710;

        /// <summary>
        /// Chrome codes are defined from -711 to -728, while ERROR_CHROMECAPTURE_END is -799. A
        /// test of -799 &lt;= v &lt;= -711 therefore also covers the 70 unnamed numbers -729..-798.
        /// The SENDREQUEST codes -712..-716 give one value per named step.
        /// </summary>
        public const int ERROR_CHROMECAPTURE_START =										-711;
        public const int ERROR_CHROMECAPTURE_SENDREQUEST_LOAD_CHROMECAPTUREMODULE_FAILED =	-712;
		public const int ERROR_CHROMECAPTURE_SENDREQUEST_CREATESNAPSHOTGENERTOR_FAILED =	-713;
		public const int ERROR_CHROMECAPTURE_SENDREQUEST_PERFORMSNAPSHOT_FAILED =			-714;
		public const int ERROR_CHROMECAPTURE_SENDREQUEST_WRITESNAPSHOT_FAILED =				-715;
		public const int ERROR_CHROMECAPTURE_SENDREQUEST_EXTRACTHTML_FAILED =				-716;
		public const int ERROR_CHROMECAPTURE_COULD_NOT_GENERATESNAPSHOT =					-717;
		public const int ERROR_CHROMECAPTURE_UNHANDLED_ERROR_PERFORMSNAPHOT =				-718;
		public const int ERROR_CHROMECAPTURE_WEBSOCKET_CONNECTION_DISCONNECTED =			-719;
		public const int ERROR_CHROMECAPTURE_ALLWINDOWSREQUEST_WEBSOCKET_CONNECTION_MISSING = -720;

		// WebSocket Messages from Chrome Extension
		public const int ERROR_CHROMECAPTURE_EXTENSION_WEBSOCKET_MISSING_REQUEST=			-721;
		public const int ERROR_CHROMECAPTURE_EXTENSION_WEBSOCKET_INVALID_REQUEST=			-722;

		// WebSocket Messages to Chrome Extension
		public const int ERROR_CHROMECAPTURE_SNAPSHOT_WEBSOCKET_MISSING_REQUEST =			-723;
		public const int ERROR_CHROMECAPTURE_SNAPSHOT_WEBSOCKET_INVALID_REQUEST =			-724;				

		public const int ERROR_CHROMECAPTURE_EXTRACTHTMLREQUEST_WEBSOCKET_CONNECTION_MISSING=	-725;				
		public const int ERROR_CHROMECAPTURE_FRAMECOUNTREQUEST_WEBSOCKET_CONNECTION_MISSING	= -726;
		public const int ERROR_CHROMECAPTURE_SNAPSHOTREQUEST_WEBSOCKET_CONNECTION_MISSING	= -727;
		/// <summary>
		/// The same WEBSOCKETSERVER_INVALID_PORT name appears for Firefox at -1331. The two values
		/// differ, and each belongs to its own prefix's websocket codes.
		/// </summary>
		public const int ERROR_CHROMECAPTURE_WEBSOCKETSERVER_INVALID_PORT					= -728;
		public const int ERROR_CHROMECAPTURE_END											=-799;

		//
		// Assigned Range: -800 -> -827
		//
		public const int ERROR_RECORDCONTROL_START =								-800;
		/// <summary>
		/// RECORDCONTROL defines only -800..-803, although its header reaches down to -827.
		/// </summary>
		public const int ERROR_RECORDCONTROL_MSGQ_FAILURE =							-801;
		public const int ERROR_RECORDCONTROL_WATCHERTHREADFAILURE =					-802;
		public const int ERROR_RECORDCONTROL_SNAPSHOTTIMEOUT =						-803;

		/// <summary>
		/// -815 and -816 carry the SILVERLIGHTCAPTURE and UIACAPTURE prefixes but sit inside the
		/// RECORDCONTROL header, and both end in ELEMENTGONE. -804..-814 and -817..-827 have no
		/// constant.
		/// </summary>
		public const int ERROR_SILVERLIGHTCAPTURE_ELEMENTGONE =						-815;
		public const int ERROR_UIACAPTURE_ELEMENTGONE =								-816;

		//
		// Assigned Range: -828 -> -899
		//
		public const int ERROR_OOPCAPTUREIPC_STARTLOADTESTRECORD_EXCEPTION =		-828;
		/// <summary>
		/// The OOPCAPTUREIPC block defines every number from -828 to -899, 72 values, so no free
		/// slot remains in its header. Codes for one operation are not contiguous. For example,
		/// WRITECTRLHTML has NULL_CTRLID -847, NULL_STREAM -848 and PARSEMSG -849 in the middle,
		/// but IPCFAIL -897, PARSEANS -898 and EXCEPTION -899 at the end.
		/// </summary>
		public const int ERROR_OOPCAPTUREIPC_STARTLOADTESTRECORD_PARSEMSG =			-829;
		public const int ERROR_OOPCAPTUREIPC_SUSPENDLOADTESTRECORD_EXCEPTION =		-830;
		public const int ERROR_OOPCAPTUREIPC_SUSPENDLOADTESTRECORD_PARSEMSG =		-831;
		public const int ERROR_OOPCAPTUREIPC_STOPLOADTESTRECORD_EXCEPTION =			-832;
		public const int ERROR_OOPCAPTUREIPC_STOPLOADTESTRECORD_PARSEMSG =			-833;
		public const int ERROR_OOPCAPTUREIPC_RESUMELOADTESTRECORD_EXCEPTION =		-834;
		public const int ERROR_OOPCAPTUREIPC_RESUMELOADTESTRECORD_PARSEMSG =		-835;
		/// <summary>
		/// The four LOADTESTRECORD operations appear twice, in different orders. The
		/// EXCEPTION/PARSEMSG pairs at -828..-835 go START, SUSPEND, STOP, RESUME, while the
		/// IPCFAIL/PARSEANS pairs at -836..-843 go START, SUSPEND, RESUME, STOP. STOP's IPCFAIL is
		/// therefore -842, not -840.
		/// </summary>
		public const int ERROR_OOPCAPTUREIPC_STARTLOADTESTRECORD_IPCFAIL =			-836;
		public const int ERROR_OOPCAPTUREIPC_STARTLOADTESTRECORD_PARSEANS =			-837;
		public const int ERROR_OOPCAPTUREIPC_SUSPENDLOADTESTRECORD_IPCFAIL =		-838;
		public const int ERROR_OOPCAPTUREIPC_SUSPENDLOADTESTRECORD_PARSEANS =		-839;
		public const int ERROR_OOPCAPTUREIPC_RESUMELOADTESTRECORD_IPCFAIL =			-840;
		public const int ERROR_OOPCAPTUREIPC_RESUMELOADTESTRECORD_PARSEANS =		-841;
		public const int ERROR_OOPCAPTUREIPC_STOPLOADTESTRECORD_IPCFAIL =			-842;
		public const int ERROR_OOPCAPTUREIPC_STOPLOADTESTRECORD_PARSEANS =			-843;
		public const int ERROR_OOPCAPTUREIPC_SNAPSHOTPROCESS_NULL_BUFSIZE_PTR =		-844;
		public const int ERROR_OOPCAPTUREIPC_GETSNAPSHOTBUFFER_NULL_BUFFER =		-845;
		public const int ERROR_OOPCAPTUREIPC_SNAPSHOTPROCESS_NULL_BUFFER =			-846;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_NULL_CTRLID =			-847;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_NULL_STREAM =			-848;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_PARSEMSG =				-849;
		public const int ERROR_OOPCAPTUREIPC_NULL_AVAILABLE_EVENTHANDLE =			-850;
		public const int ERROR_OOPCAPTUREIPC_NULL_CAPMODULE =						-851;
		public const int ERROR_OOPCAPTUREIPC_ALREADY_STARTED =						-852;
		public const int ERROR_OOPCAPTUREIPC_STARTIPCSERVER =						-853;
		public const int ERROR_OOPCAPTUREIPC_ISRELEVANTCTRL_NULL_ISRELEVANTCTRL =	-854;
		public const int ERROR_OOPCAPTUREIPC_INVALID_CAPMODULE =					-855;
		public const int ERROR_OOPCAPTUREIPC_CAPINIT_NULL_DLLPATH =					-856;
		public const int ERROR_OOPCAPTUREIPC_STARTCAPSVR_NULL_DLLPATH =				-857;
		public const int ERROR_OOPCAPTUREIPC_CAPCTRL_NULL_CONTROLHANDLE =			-858;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_NULL_CTRLID =			-859;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_NULL_CONTROLHANDLE =		-860;
		public const int ERROR_OOPCAPTUREIPC_POSTPROCESSCTRL_NULL_CONTROLHANDLE =	-861;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRL_NULL_CONTROLHANDLE =			-862;
		/// <summary>
		/// Per-operation suffixes are spread out. DELCTRL has IPCFAIL -863 and PARSEANS -864 here,
		/// but PARSEMSG -879 and EXCEPTION -880 further down.
		/// </summary>
		public const int ERROR_OOPCAPTUREIPC_DELCTRL_IPCFAIL =						-863;
		public const int ERROR_OOPCAPTUREIPC_DELCTRL_PARSEANS =                     -864;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRL_IPCFAIL =					-865;
		public const int ERROR_OOPCAPTUREIPC_GETXMLBUFFER_IPCFAIL =					-866;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRL_PARSEANS =					-867;
		public const int ERROR_OOPCAPTUREIPC_POSTPROCESSCTRL_PARSEANS =				-868;
		public const int ERROR_OOPCAPTUREIPC_POSTPROCESSCTRL_IPCFAIL =				-869;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_IPCFAIL =				-870;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_PARSEANS =				-871;
		public const int ERROR_OOPCAPTUREIPC_CAPCTRL_IPCFAIL =						-872;
		public const int ERROR_OOPCAPTUREIPC_CAPCTRL_PARSEANS =						-873;
		public const int ERROR_OOPCAPTUREIPC_GETCAPCONFIG_IPCFAIL =					-874;
		public const int ERROR_OOPCAPTUREIPC_CLEANUPUNREF_IPCFAIL =					-875;
		public const int ERROR_OOPCAPTUREIPC_CLEANUPUNREF_PARSEANS =				-876;
		public const int ERROR_OOPCAPTUREIPC_ISRELEVANTCTRL_IPCFAIL =				-877;
		public const int ERROR_OOPCAPTUREIPC_ISRELEVANTCTRL_PARSEANS =				-878;
		public const int ERROR_OOPCAPTUREIPC_DELCTRL_PARSEMSG =						-879;
		public const int ERROR_OOPCAPTUREIPC_DELCTRL_EXCEPTION =					-880;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRL_PARSEMSG = 					-881;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRL_EXCEPTION = 					-882;
		public const int ERROR_OOPCAPTUREIPC_POSTPROCESSCTRL_PARSEMSG = 			-883;
		public const int ERROR_OOPCAPTUREIPC_POSTPROCESSCTRL_EXCEPTION = 			-884;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_PARSEMSG = 				-885;
		public const int ERROR_OOPCAPTUREIPC_TRYSETSUBMENU_EXCEPTION =				-886;
		public const int ERROR_OOPCAPTUREIPC_ISRELEVANTCTRL_PARSEMSG=				-887;
		public const int ERROR_OOPCAPTUREIPC_ISRELEVANTCTRL_EXCEPTION=				-888;
		public const int ERROR_OOPCAPTUREIPC_CLEANUPUNREF_PARSEMSG=					-889;
		public const int ERROR_OOPCAPTUREIPC_CLEANUPUNREF_EXCEPTION=				-890;
		public const int ERROR_OOPCAPTUREIPC_CAPCTRL_PARSEMSG=						-891;
		public const int ERROR_OOPCAPTUREIPC_CAPCTRL_EXCEPTION=						-892;
		/// <summary>
		/// PROCESSLAUNCHER in this block has PARSEANS, IPCFAIL and NOLAUNCH codes (-893..-895) but
		/// no PARSEMSG or EXCEPTION code.
		/// </summary>
		public const int ERROR_OOPCAPTUREIPC_PROCESSLAUNCHER_PARSEANS=				-893;
		public const int ERROR_OOPCAPTUREIPC_PROCESSLAUNCHER_IPCFAIL=				-894;
		public const int ERROR_OOPCAPTUREIPC_PROCESSLAUNCHER_NOLAUNCH=				-895;
		public const int ERROR_OOPCAPTUREIPC_NOSERVER =								-896;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_IPCFAIL =				-897;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_PARSEANS =				-898;
		public const int ERROR_OOPCAPTUREIPC_WRITECTRLHTML_EXCEPTION =				-899;

		//
		// Assigned Ranges: -900 -> -999
		//
		public const int ERROR_WINAPICAPTURE_START =								-900;
		/// <summary>
		/// WINAPICAPTURE codes run from -900 to -939. -927 is marked Removed and -928..-934 have no
		/// constant. XMLUTILMODULE's -950..-959 is carved from the same -900..-999 header, so the
		/// unnamed WINAPICAPTURE numbers outside that gap are -940..-949 and -960..-999.
		/// </summary>
		public const int ERROR_WINAPICAPTURE_INITIALIZATION_FAILURE =				-901;
		public const int ERROR_WINAPICAPTURE_NULL_CONTROLID =						-902;
		public const int ERROR_WINAPICAPTURE_EMPTY_CONTROLID =						-903;
		public const int ERROR_WINAPICAPTURE_NO_FOREGROUND_WINDOW =					-904;
		public const int ERROR_WINAPICAPTURE_ENUM_CHILD_WINDOWS_FAILURE =			-905;
		public const int ERROR_WINAPICAPTURE_ENUM_TOPLEVEL_WINDOWS_FAILURE =		-906;
		public const int ERROR_WINAPICAPTURE_WINDOW_ENUMERATED_BEFORE_ITS_PARENT =	-907;
		public const int ERROR_WINAPICAPTURE_CONTROLID_NOT_FOUND =					-908;
		/// <summary>
		/// Wrapper libraries get a LIBLOADFAILURE code followed by a FUNCTIONNOTFOUND code:
		/// DNETSPYWRAPPER -909/-910, IECAPTUREWRAPPER -913/-914, QTCAPTUREWRAPPER -915/-916,
		/// FFCAPTUREWRAPPER -920/-921, JAVACAPTUREWRAPPER -922/-923, DNETCAPTUREWRAPPER -924/-925
		/// and OOPCAPTUREWRAPPER -937/-938. The DNET and OOP wrappers add a third MSCOREELOADFAIL
		/// code, -926 and -939. SILVERLIGHTCAPTUREIPCWRAPPER has only a LIBLOADFAILURE code, at
		/// -936.
		/// </summary>
		public const int ERROR_WINAPICAPTURE_DNETSPYWRAPPER_LIBLOADFAILURE =		-909;
		public const int ERROR_WINAPICAPTURE_DNETSPYWRAPPER_FUNCTIONNOTFOUND =		-910;
		public const int ERROR_WINAPICAPTURE_NULL_DLLPATH =							-911;
		public const int ERROR_WINAPICAPTURE_EMPTY_DLLPATH =						-912;
		public const int ERROR_WINAPICAPTURE_IECAPTUREWRAPPER_LIBLOADFAILURE =		-913;
		public const int ERROR_WINAPICAPTURE_IECAPTUREWRAPPER_FUNCTIONNOTFOUND =	-914;
		public const int ERROR_WINAPICAPTURE_QTCAPTUREWRAPPER_LIBLOADFAILURE =		-915;
		public const int ERROR_WINAPICAPTURE_QTCAPTUREWRAPPER_FUNCTIONNOTFOUND =	-916;
		/// <summary>
		/// Control ID checks come in NULL/EMPTY pairs, NULL first: -902/-903 for the plain case and
		/// -917/-918 for the _HTML case. DLLPATH follows the same order at -911/-912.
		/// </summary>
		public const int ERROR_WINAPICAPTURE_NULL_CONTROLID_HTML =					-917;
		public const int ERROR_WINAPICAPTURE_EMPTY_CONTROLID_HTML =					-918;
		public const int ERROR_WINAPICAPTURE_STOP_HTMLENUMERATION =					-919;
		public const int ERROR_WINAPICAPTURE_FFCAPTUREWRAPPER_LIBLOADFAILURE =		-920;
		public const int ERROR_WINAPICAPTURE_FFCAPTUREWRAPPER_FUNCTIONNOTFOUND =	-921;
		public const int ERROR_WINAPICAPTURE_JAVACAPTUREWRAPPER_LIBLOADFAILURE =	-922;
		public const int ERROR_WINAPICAPTURE_JAVACAPTUREWRAPPER_FUNCTIONNOTFOUND =	-923;
		public const int ERROR_WINAPICAPTURE_DNETCAPTUREWRAPPER_LIBLOADFAILURE =	-924;
		public const int ERROR_WINAPICAPTURE_DNETCAPTUREWRAPPER_FUNCTIONNOTFOUND =	-925;
		public const int ERROR_WINAPICAPTURE_DNETCAPTUREWRAPPER_MSCOREELOADFAIL =	-926;
		// Removed -927
		public const int ERROR_WINAPICAPTURE_HWND_NOT_VISIBLE =						-935;
		public const int ERROR_WINAPICAPTURE_SILVERLIGHTCAPTUREIPCWRAPPER_LIBLOADFAILURE = -936;
		public const int ERROR_WINAPICAPTURE_OOPCAPTUREWRAPPER_LIBLOADFAILURE =		-937;
		public const int ERROR_WINAPICAPTURE_OOPCAPTUREWRAPPER_FUNCTIONNOTFOUND =	-938;
		public const int ERROR_WINAPICAPTURE_OOPCAPTUREWRAPPER_MSCOREELOADFAIL =	-939;
		//
		// Assigned Ranges: -950 -> -959
		//
		public const int ERROR_XMLUTILMODULE_GETPROCADDRESS	=						-950;
		/// <summary>
		/// XMLUTILMODULE defines -950..-953 of its -950..-959 header, which itself lies inside
		/// WINAPICAPTURE's -900..-999 header, and -954..-959 are unnamed. GETPROCADDRESS (-950)
		/// comes before LOADLIBRARY (-951), the reverse of the LIBLOADFAILURE-then-FUNCTIONNOTFOUND
		/// order used by the wrapper codes above.
		/// </summary>
		public const int ERROR_XMLUTILMODULE_LOADLIBRARY =							-951;
		public const int ERROR_XMLUTILMODULE_CREATESTREAM_NULL_STREAM =				-952;
		public const int ERROR_XMLUTILMODULE_XMLREADER_NULL_READER =				-953;

		//
		// Assigned Ranges: -1000 -> -1099
		//
		public const int ERROR_IECAPTURE_START =									-1000;
		/// <summary>
		/// IECAPTURE defines -1000..-1017 of its -1000..-1099 header. Several checks come once for
		/// capture and once for HTML writing, such as NULL_CAPTUREPARAMS at -1013 and
		/// NULL_CAPTUREPARAMS_HTML at -1014. The HTML control ID pair sits at -1015/-1016, apart
		/// from EMPTY_CONTROLID at -1006.
		/// </summary>
		public const int ERROR_IECAPTURE_INITIALIZATION_FAILURE =					-1001;
		public const int ERROR_IECAPTURE_NULL_DLLPATH =								-1002;
		public const int ERROR_IECAPTURE_EMPTY_DLLPATH =							-1003;
		public const int ERROR_IECAPTURE_COM_ERROR =								-1004;
		public const int ERROR_IECAPTURE_NULL_BROWSERINFO_CAPTURE =					-1005;
		public const int ERROR_IECAPTURE_EMPTY_CONTROLID =							-1006;
		public const int ERROR_IECAPTURE_NULL_ACCESSIBILITY_LIB =					-1007;
		public const int ERROR_IECAPTURE_NULL_BROWSER_HWND =						-1008;
		public const int ERROR_IECAPTURE_DOC_FROM_BROWSER_HWND =					-1009;
		public const int ERROR_IECAPTURE_NULL_BROWSERINFO_WRITE =					-1010;
		public const int ERROR_IECAPTURE_CAPTURE_MSG_TIMEOUT =						-1011;
		public const int ERROR_IECAPTURE_WRITE_MSG_TIMEOUT =						-1012;
		public const int ERROR_IECAPTURE_NULL_CAPTUREPARAMS =						-1013;
		public const int ERROR_IECAPTURE_NULL_CAPTUREPARAMS_HTML =					-1014;
		public const int ERROR_IECAPTURE_NULL_CONTROLID_HTML =						-1015;
		public const int ERROR_IECAPTURE_EMPTY_CONTROLID_HTML =						-1016;
		public const int ERROR_IECAPTURE_WRITECONTROLHTML_MSG_TIMEOUT =				-1017;

		//
		// Assigned Ranges: -1100 -> -1199
		//
		public const int ERROR_QT4CAPTURE_START =									-1100;
		/// <summary>
		/// The QT4 codes mirror the QT3 block below name for name, from START through
		/// NULL_CAPTUREPARAMS, with each QT3 value 600 lower. For example, NULL_QT4WIDGET is -1106
		/// and NULL_QT3WIDGET is -1706, and QT4's NULL_CAPTUREPARAMS is -1132 against QT3's -1732.
		/// A code added to both blocks at the same offset keeps the pairs aligned.
		/// </summary>
		public const int ERROR_QT4CAPTURE_INITIALIZATION_FAILURE =					-1101;
		public const int ERROR_QT4CAPTURE_NULL_CONTROLID =							-1102;
		public const int ERROR_QT4CAPTURE_EMPTY_CONTROLID =							-1103;
		public const int ERROR_QT4CAPTURE_NULL_DLLPATH =							-1104;
		public const int ERROR_QT4CAPTURE_EMPTY_DLLPATH =							-1105;
		public const int ERROR_QT4CAPTURE_NULL_QT4WIDGET =							-1106;
		public const int ERROR_QT4CAPTURE_CANNOT_CREATE_QT4WIDGET =					-1107;
		public const int ERROR_QT4CAPTURE_NULL_QT4ABSTRACTBUTTONWIDGET =			-1108;
		public const int ERROR_QT4CAPTURE_NULL_QT4ABSTRACTITEMVIEWWIDGET =			-1109;
		public const int ERROR_QT4CAPTURE_NULL_QT4ABSTRACTSCROLLAREAWIDGET =		-1110;
		public const int ERROR_QT4CAPTURE_NULL_QT4ABSTRACTSLIDERWIDGET =			-1111;
		public const int ERROR_QT4CAPTURE_NULL_QT4CHECKBOXWIDGET =					-1112;
		public const int ERROR_QT4CAPTURE_NULL_QT4COMBOBOXWIDGET =					-1113;
		public const int ERROR_QT4CAPTURE_NULL_QT4FRAMEWIDGET =						-1114;
		public const int ERROR_QT4CAPTURE_NULL_QT4GROUPBOXWIDGET =					-1115;
		public const int ERROR_QT4CAPTURE_NULL_QT4LABELWIDGET =						-1116;
		public const int ERROR_QT4CAPTURE_NULL_QT4LINEEDITWIDGET =					-1117;
		public const int ERROR_QT4CAPTURE_NULL_QT4LISTVIEWWIDGET =					-1118;
		public const int ERROR_QT4CAPTURE_NULL_QT4MENUBARWIDGET =					-1119;
		public const int ERROR_QT4CAPTURE_NULL_QT4MENUWIDGET =						-1120;
		public const int ERROR_QT4CAPTURE_NULL_QT4PUSHBUTTONWIDGET =				-1121;
		public const int ERROR_QT4CAPTURE_NULL_QT4RADIOBUTTONWIDGET =				-1122;
		public const int ERROR_QT4CAPTURE_NULL_QT4SCROLLBARWIDGET =					-1123;
		public const int ERROR_QT4CAPTURE_NULL_QT4STACKEDWIDGET =					-1124;
		public const int ERROR_QT4CAPTURE_NULL_QT4TEXTEDITWIDGET =					-1125;
		public const int ERROR_QT4CAPTURE_NULL_QT4TOOLBUTTONWIDGET =				-1126;
		public const int ERROR_QT4CAPTURE_NULL_QT4TREEVIEWWIDGET =					-1127;
		public const int ERROR_QT4CAPTURE_NULL_QT4MENUITEMINFO =					-1128;
		public const int ERROR_QT4CAPTURE_NULL_QT4WIDGETCOREINFO =					-1129;
		public const int ERROR_QT4CAPTURE_NULL_QT4WIDGETCONTROLINFO =				-1130;
		public const int ERROR_QT4CAPTURE_NULL_QT4WIDGETWRITEINFO =					-1131;
		public const int ERROR_QT4CAPTURE_NULL_CAPTUREPARAMS =						-1132;
		/// <summary>
		/// -1133..-1137 extend QT4 past the shared list. The matching QT3 numbers -1733..-1737 have
		/// no constant, so the 600 offset has no partner from here on.
		/// </summary>
		public const int ERROR_QT4CAPTURE_NULL_QT4DIALOGWIDGET =					-1133;
		public const int ERROR_QT4CAPTURE_NULL_QT4DOCKWIDGET =						-1134;
		public const int ERROR_QT4CAPTURE_NULL_QT4MAINWINDOWWIDGET =				-1135;
		public const int ERROR_QT4CAPTURE_NULL_QT4WORKSPACECHILDWIDGET =			-1136;
		public const int ERROR_QT4CAPTURE_NULL_QT4WORKSPACEWIDGET =					-1137;

		//
		// Assigned Ranges: -1200 -> -1299
		//
		public const int ERROR_XULCAPTURE_CREATE_CONTROLID =						-1201;
		/// <summary>
		/// XULCAPTURE starts at -1201; -1200 has no constant and there is no _START name, so only
		/// the header gives the block's edge. DLLPATH, control ID and HTML control ID checks come
		/// as NULL/EMPTY pairs at -1216..-1221, NULL first.
		/// </summary>
		public const int ERROR_XULCAPTURE_NO_DOM_DOCUMENT =							-1202;
		public const int ERROR_XULCAPTURE_NO_DOM_ATTRIBUTES =						-1203;
		public const int ERROR_XULCAPTURE_PROCESS_DOM_DOCUMENT =					-1204;
		public const int ERROR_XULCAPTURE_PROCESS_DOM_NODES =						-1205;
		public const int ERROR_XULCAPTURE_DELETE_CAPTURE_ELEMENT =					-1206;
		public const int ERROR_XULCAPTURE_BOX_OBJECT =								-1207;
		public const int ERROR_XULCAPTURE_DOM_NODE_RECT =							-1208;
		public const int ERROR_XULCAPTURE_DOM_NODE_VISIBLE =						-1209;
		public const int ERROR_XULCAPTURE_XUL_TEXTBOX =								-1210;
		public const int ERROR_XULCAPTURE_NO_PRIVATE_DOM_WINDOW =					-1211;
		public const int ERROR_XULCAPTURE_NO_FOCUS_CONTROLLER =						-1212;
		public const int ERROR_XULCAPTURE_XUL_WINDOW_HWND =							-1213;
		public const int ERROR_XULCAPTURE_DETECT_DIALOG_WINDOW =					-1214;
		public const int ERROR_XULCAPTURE_RETRIEVE_FOCUSED_NODE =					-1215;
		public const int ERROR_XULCAPTURE_NULL_DLLPATH =							-1216;
		public const int ERROR_XULCAPTURE_EMPTY_DLLPATH =							-1217;
		public const int ERROR_XULCAPTURE_NULL_CONTROLID =							-1218;
		public const int ERROR_XULCAPTURE_EMPTY_CONTROLID =							-1219;
		public const int ERROR_XULCAPTURE_NULL_CONTROLID_HTML =						-1220;
		public const int ERROR_XULCAPTURE_EMPTY_CONTROLID_HTML =					-1221;

		//
		// Assigned Ranges: -1300 -> -1399
		//
		public const int ERROR_FIREFOXCAPTURE_BROWSER_PROPERTIES =					-1300;
		/// <summary>
		/// FIREFOXCAPTURE defines -1300..-1336 of its -1300..-1399 header, and -1300 is an ordinary
		/// code rather than a start marker. From -1331 to -1335 the websocket codes share names
		/// with Chrome's, such as WEBSOCKET_CONNECTION_DISCONNECTED at -1335 here and -719 there.
		/// Each browser's values must therefore be compared with that browser's own constants.
		/// </summary>
		public const int ERROR_FIREFOXCAPTURE_DOCUMENT_SNAPSHOT =					-1301;
		public const int ERROR_FIREFOXCAPTURE_CREATE_CONTROLID =					-1302;
		public const int ERROR_FIREFOXCAPTURE_OFFSET_RECT =							-1303;
		public const int ERROR_FIREFOXCAPTURE_INNER_TEXT =							-1304;
		public const int ERROR_FIREFOXCAPTURE_FIND_SCROLLED_PARENT =				-1305;
		public const int ERROR_FIREFOXCAPTURE_ELEMENT_RECT_VISIBLE =				-1306;
		public const int ERROR_FIREFOXCAPTURE_LOAD_MODULE =							-1307;
		public const int ERROR_FIREFOXCAPTURE_MODULE_INTERFACE =					-1308;
		public const int ERROR_FIREFOXCAPTURE_GET_NAME =							-1309;
		public const int ERROR_FIREFOXCAPTURE_INPUT_TYPE =							-1310;
		public const int ERROR_FIREFOXCAPTURE_INPUT_PROPERTIES =					-1311;
		public const int ERROR_FIREFOXCAPTURE_EDITBOX_PROPERTIES =					-1312;
		public const int ERROR_FIREFOXCAPTURE_RADIO_PROPERTIES =					-1313;
		public const int ERROR_FIREFOXCAPTURE_BUTTON_PROPERTIES =					-1314;
		public const int ERROR_FIREFOXCAPTURE_LINK_PROPERTIES =						-1315;
		public const int ERROR_FIREFOXCAPTURE_HTML_DOCUMENT =						-1316;
		public const int ERROR_FIREFOXCAPTURE_TEXTAREA_PROPERTIES =					-1317;
		public const int ERROR_FIREFOXCAPTURE_GET_FRAME_DOCUMENT =					-1318;
		public const int ERROR_FIREFOXCAPTURE_FIND_HTML_ELEMENT =					-1319;
		public const int ERROR_FIREFOXCAPTURE_FIND_HTML_ELEMENT_IN_FRAMES =			-1320;
		public const int ERROR_FIREFOXCAPTURE_FIND_HTML_ELEMENT_IN_DOCUMENT =		-1321;
		public const int ERROR_FIREFOXCAPTURE_BUILD_DOCUMENT_TREE =					-1322;
		public const int ERROR_FIREFOXCAPTURE_BUILD_DOCUMENT_TREE_FOR_FRAMES =		-1323;
		public const int ERROR_FIREFOXCAPTURE_ELEMENT_HAS_SCROLLBARS =				-1324;
		public const int ERROR_FIREFOXCAPTURE_DOCUMENT_HAS_SCROLLBARS =				-1325;
		public const int ERROR_FIREFOXCAPTURE_OBJECT_PROPERTIES =					-1326;
		public const int ERROR_FIREFOXCAPTURE_APPLET_PROPERTIES =					-1327;
		public const int ERROR_FIREFOXCAPTURE_EMBED_PROPERTIES =					-1328;
		public const int ERROR_FIREFOXCAPTURE_SELECT_PROPERTIES =					-1329;
		public const int ERROR_FIREFOXCAPTURE_NOMATCHINGWINDOWHANDLEFOUND =			-1330;

		/// <summary>
		/// WEBSOCKET_NO_RESPONSE at -1336 has no Chrome constant of the same name.
		/// </summary>
		public const int ERROR_FIREFOXCAPTURE_WEBSOCKETSERVER_INVALID_PORT =				-1331;
		public const int ERROR_FIREFOXCAPTURE_EXTENSION_WEBSOCKET_MISSING_REQUEST =			-1332;
		public const int ERROR_FIREFOXCAPTURE_EXTENSION_WEBSOCKET_INVALID_REQUEST =			-1333;
		public const int ERROR_FIREFOXCAPTURE_UNHANDLED_ERROR_PERFORMSNAPHOT =				-1334;
		public const int ERROR_FIREFOXCAPTURE_WEBSOCKET_CONNECTION_DISCONNECTED =			-1335;
		public const int ERROR_FIREFOXCAPTURE_WEBSOCKET_NO_RESPONSE =						-1336;

		//
		// Assigned Ranges: -1400 -> -1499
		//
		public const int ERROR_FFCAPTURE_EMPTY_DLLPATH =							-1400;
		/// <summary>
		/// FFCAPTURE lists EMPTY before NULL in each pair: -1400/-1401 for DLLPATH, -1406/-1407 for
		/// control ID and -1408/-1409 for HTML. This is the reverse of the XUL and WINAPI order.
		/// INITIALIZATION_FAILURE codes are split by operation suffix: SETMAX, FULL, CTRL and HTML
		/// at -1402..-1405, then WRITECTRL and CAPCTRL at -1410/-1411, and SUBMENU at -1419.
		/// </summary>
		public const int ERROR_FFCAPTURE_NULL_DLLPATH =								-1401;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_SETMAX =			-1402;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_FULL =				-1403;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_CTRL =				-1404;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_HTML =				-1405;
		public const int ERROR_FFCAPTURE_EMPTY_CONTROLID =							-1406;
		public const int ERROR_FFCAPTURE_NULL_CONTROLID =							-1407;
		public const int ERROR_FFCAPTURE_EMPTY_CONTROLID_HTML =						-1408;
		public const int ERROR_FFCAPTURE_NULL_CONTROLID_HTML =						-1409;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_WRITECTRL =			-1410;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_CAPCTRL =			-1411;
		public const int ERROR_FFCAPTURE_NULL_CONTROLINFO_CAPTURE =					-1412;
		public const int ERROR_FFCAPTURE_NULL_CAPTUREPARAMS_CAPTURE =				-1413;
		public const int ERROR_FFCAPTURE_NULL_CAPTUREPARAMS_HTML =					-1414;
		public const int ERROR_FFCAPTURE_NULL_CONTROLINFO_WRITE =					-1415;
		public const int ERROR_FFCAPTURE_NULL_ISSET_SUBMENU =						-1416;
		public const int ERROR_FFCAPTURE_NULL_CONTROLINFO_SUBMENU =					-1417;
		public const int ERROR_FFCAPTURE_NULL_SUBMENUINFO_SUBMENU =					-1418;
		public const int ERROR_FFCAPTURE_INITIALIZATION_FAILURE_SUBMENU =			-1419;


		//
		// Assigned Ranges: -1600 -> -1699
		//
		public const int ERROR_QTCAPTURE_NULL_DLLPATH =								-1600;
		/// <summary>
		/// QTCAPTURE takes -1600..-1607. Between the FFCAPTURE block ending at -1419 and this one,
		/// -1420..-1599 carry neither a constant nor a header. QT4 library codes are -1602, -1606
		/// and -1607; the QT3 library code is -1603.
		/// </summary>
		public const int ERROR_QTCAPTURE_EMPTY_DLLPATH =							-1601;
		public const int ERROR_QTCAPTURE_QT4LIBLOADFAILURE =						-1602;
		public const int ERROR_QTCAPTURE_QT3LIBLOADFAILURE =						-1603;
		public const int ERROR_QTCAPTURE_INITIALIZATION_FAILURE =					-1604;
		public const int ERROR_QTCAPTURE_FUNCTIONNOTFOUND =							-1605;
		public const int ERROR_QTCAPTURE_QT4LIBINITFAILURE =						-1606;
		public const int ERROR_QTCAPTURE_QT4LIBLOADPROCFAILURE =					-1607;

		//
		// Assigned Ranges: -1700 -> -1749
		//
		public const int ERROR_QT3CAPTURE_START =									-1700;
		/// <summary>
		/// QT3 runs from -1700 to -1732 under a -1700..-1749 header, leaving -1733..-1749 unnamed.
		/// </summary>
		public const int ERROR_QT3CAPTURE_INITIALIZATION_FAILURE =					-1701;
		public const int ERROR_QT3CAPTURE_NULL_CONTROLID =							-1702;
		public const int ERROR_QT3CAPTURE_EMPTY_CONTROLID =							-1703;
		public const int ERROR_QT3CAPTURE_NULL_DLLPATH =							-1704;
		public const int ERROR_QT3CAPTURE_EMPTY_DLLPATH =							-1705;
		public const int ERROR_QT3CAPTURE_NULL_QT3WIDGET =							-1706;
		public const int ERROR_QT3CAPTURE_CANNOT_CREATE_QT3WIDGET =					-1707;
		public const int ERROR_QT3CAPTURE_NULL_QT3ABSTRACTBUTTONWIDGET =			-1708;
		public const int ERROR_QT3CAPTURE_NULL_QT3ABSTRACTITEMVIEWWIDGET =			-1709;
		public const int ERROR_QT3CAPTURE_NULL_QT3ABSTRACTSCROLLAREAWIDGET =		-1710;
		public const int ERROR_QT3CAPTURE_NULL_QT3ABSTRACTSLIDERWIDGET =			-1711;
		public const int ERROR_QT3CAPTURE_NULL_QT3CHECKBOXWIDGET =					-1712;
		public const int ERROR_QT3CAPTURE_NULL_QT3COMBOBOXWIDGET =					-1713;
		public const int ERROR_QT3CAPTURE_NULL_QT3FRAMEWIDGET =						-1714;
		public const int ERROR_QT3CAPTURE_NULL_QT3GROUPBOXWIDGET =					-1715;
		public const int ERROR_QT3CAPTURE_NULL_QT3LABELWIDGET =						-1716;
		public const int ERROR_QT3CAPTURE_NULL_QT3LINEEDITWIDGET =					-1717;
		public const int ERROR_QT3CAPTURE_NULL_QT3LISTVIEWWIDGET =					-1718;
		public const int ERROR_QT3CAPTURE_NULL_QT3MENUBARWIDGET =					-1719;
		public const int ERROR_QT3CAPTURE_NULL_QT3MENUWIDGET =						-1720;
		public const int ERROR_QT3CAPTURE_NULL_QT3PUSHBUTTONWIDGET =				-1721;
		public const int ERROR_QT3CAPTURE_NULL_QT3RADIOBUTTONWIDGET =				-1722;
		public const int ERROR_QT3CAPTURE_NULL_QT3SCROLLBARWIDGET =					-1723;
		public const int ERROR_QT3CAPTURE_NULL_QT3STACKEDWIDGET =					-1724;
		public const int ERROR_QT3CAPTURE_NULL_QT3TEXTEDITWIDGET =					-1725;
		public const int ERROR_QT3CAPTURE_NULL_QT3TOOLBUTTONWIDGET =				-1726;
		public const int ERROR_QT3CAPTURE_NULL_QT3TREEVIEWWIDGET =					-1727;
		public const int ERROR_QT3CAPTURE_NULL_QT3MENUITEMINFO =					-1728;
		public const int ERROR_QT3CAPTURE_NULL_QT3WIDGETCOREINFO =					-1729;
		public const int ERROR_QT3CAPTURE_NULL_QT3WIDGETCONTROLINFO =				-1730;
		public const int ERROR_QT3CAPTURE_NULL_QT3WIDGETWRITEINFO =					-1731;
		public const int ERROR_QT3CAPTURE_NULL_CAPTUREPARAMS =						-1732;
		
		//
		// Assigned Ranges: -1750 -> -1752
		//
		public const int ERROR_LOADTESTCAPTURE_UNSUPPORTED =						-1750;
		/// <summary>
		/// These three LOADTESTCAPTURE codes sit far from the -3000..-3100 block with the same
		/// prefix. A test between ERROR_LOADTESTCAPTURE_START and ERROR_LOADTESTCAPTURE_END, -3100
		/// &lt;= v &lt;= -3000, therefore does not include -1750, -1751 or -1752.
		/// </summary>
		public const int ERROR_LOADTESTCAPTURE_FUNCTION_NOT_FOUND =					-1751;
		public const int ERROR_LOADTESTCAPTURE_STDERROR =							-1752; 

		//
		// Assigned Ranges: -1753 -> -1755
		//
		public const int ERROR_FFLOADTESTCAPTURE_START =							-1753;
		/// <summary>
		/// The FF and IE load-test blocks use START/END markers that fill their small headers.
		/// -1753..-1755 holds one code between its markers, while -1756..-1757 holds none, so a
		/// bounded test for IE matches only the two markers.
		/// </summary>
		public const int ERROR_FFLOADTESTCAPTURE_COULD_NOT_ADD_OBSERVER =			-1754;
		public const int ERROR_FFLOADTESTCAPTURE_END =								-1755;

		//
		// Assigned Ranges: -1756 -> -1757
		//
		public const int ERROR_IELOADTESTCAPTURE_START =							-1756;
		public const int ERROR_IELOADTESTCAPTURE_END =								-1757;

		// 
		// Assigned Ranges: -1770 -> -1780
		// 
		public const int ERROR_FLASHCAPTURE_CAPTURECHILDREN =						-1770;
		/// <summary>
		/// FLASHCAPTURE defines -1770..-1774, and its END of -1780 matches the header's limit,
		/// leaving -1775..-1779 unnamed. There is no START name, so the first code, -1770, serves
		/// as the upper bound of a range test. -1758..-1769 between the IE load-test block and this
		/// one have no constant.
		/// </summary>
		public const int ERROR_FLASHCAPTURE_COLLECTINFORMATION =					-1771;
		public const int ERROR_FLASHCAPTURE_PERFORMCONTROLCOMMANDS =				-1772;
		public const int ERROR_FLASHCAPTURE_NO_SCRIPT_ACCESS =						-1773;
		public const int ERROR_FLASHCAPTURE_MODULE_NOT_LOADED =						-1774;
		public const int ERROR_FLASHCAPTURE_END =									-1780;

		//
		// Assigned Ranges: -1800 -> -1999
		//
		public const int ERROR_CAPTURECONFIGURATION_START =							-1800;
		/// <summary>
		/// CAPTURECONFIGURATION runs from -1800 to -1890 under a -1800..-1999 header. -1803 and
		/// -1804 have no constant, and -1891..-1999 are unnamed. Most names put the operation last,
		/// for example NULL_CAPCONFIGHANDLE_ followed by SETPOI (-1809), HASPOI (-1811) or GETPOI
		/// (-1814).
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_LIBLOADFAILURE =				-1801;
		public const int ERROR_CAPTURECONFIGURATION_FUNCTIONNOTFOUND =				-1802;
		public const int ERROR_CAPTURECONFIGURATION_GETMODULEHANDLEFAILURE =		-1805;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_ADDQ =				-1806;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETQ =				-1807;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETNUMQ =				-1808;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETPOI =	-1809;
		public const int ERROR_CAPTURECONFIGURATION_NULL_HASPOI =					-1810;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_HASPOI =	-1811;
		public const int ERROR_CAPTURECONFIGURATION_NULL_Y_GETPOI =					-1812;
		public const int ERROR_CAPTURECONFIGURATION_NULL_X_GETPOI =					-1813;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETPOI =	-1814;
		/// <summary>
		/// The query codes group by operation suffix: ADDQ at -1815..-1817, GETQ at -1818/-1819 and
		/// GETNUMQ at -1820/-1821. Their STL_ERROR codes, however, sit earlier at -1806..-1808, in
		/// the same ADDQ, GETQ, GETNUMQ order.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_EMPTY_QUERY_ADDQ = 				-1815;
		public const int ERROR_CAPTURECONFIGURATION_NULL_QUERY_ADDQ = 				-1816;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_ADDQ = 	-1817;
		public const int ERROR_CAPTURECONFIGURATION_NULL_QUERY_GETQ = 				-1818;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETQ = 	-1819;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NUMQUERIES_GETNUMQ = 		-1820;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETNUMQ =	-1821;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPIMAGES_GETPOI = 		-1822;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETNUMCCMDSETS = -1823;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NUMCONTROLCOMMANDSETS_GETNUMCCMDSETS = -1824;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETNUMCCMDSETS =		-1825;
		/// <summary>
		/// GETCCMDSETIDX takes four consecutive codes in the order NULL_CAPCONFIGHANDLE -1826,
		/// NULL_CONTROLCOMMANDSET -1827, INDEXOUTOFRANGE -1828 and STL_ERROR -1829.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETCCMDSETIDX = -1826;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_GETCCMDSETIDX =-1827;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_GETCCMDSETIDX = -1828;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCCMDSETIDX =		-1829;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETCCMDSETNAME =-1830;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_GETCCMDSETNAME =-1831;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLID_GETCCMDSETNAME =	-1832;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCCMDSETNAME =		-1833;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NUMCONTROLCOMMANDS_GETNUMCCMD=-1834;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_GETNUMCCMD =-1835;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETNUMCCMD =			-1836;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMAND_GETCCMDNAME =-1837;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NAME_GETCCMDNAME =			-1838;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_GETCCMDNAME =	-1838;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCCMDNAME =			-1839;
		/// <summary>
		/// GETCCMDTYPE (-1840..-1843) and GETCCMDVALUE (-1844..-1847) follow one four-step pattern:
		/// NULL_CONTROLCOMMANDSET, a NULL code naming another argument, INDEXOUTOFRANGE, then
		/// STL_ERROR. Each VALUE code is the TYPE code minus 4, so INDEXOUTOFRANGE is -1842 for
		/// TYPE and -1846 for VALUE.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_GETCCMDTYPE =-1840;
		public const int ERROR_CAPTURECONFIGURATION_NULL_TYPE_GETCCMDTYPE =			-1841;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_GETCCMDTYPE =	-1842;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCCMDTYPE =			-1843;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_GETCCMDVALUE =-1844;
		public const int ERROR_CAPTURECONFIGURATION_NULL_VALUE_GETCCMDVALUE =		-1845;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_GETCCMDVALUE =	-1846;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCCMDVALUE =		-1847;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_ADDCCMD =	-1848;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLID_ADDCCMD =		-1849;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NAME_ADDCCMD =				-1850;
		public const int ERROR_CAPTURECONFIGURATION_NULL_TYPE_ADDCCMD =				-1851;
		public const int ERROR_CAPTURECONFIGURATION_NULL_VALUE_ADDCCMD =			-1852;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_ADDCCMD =				-1853;
		/// <summary>
		/// -1854..-1861 alternate one NULL_CAPCONFIGHANDLE code per operation: GETMAXIC, SETMAXIC,
		/// GETCID, SETCID, GETEMODT, SETEMODT, ISUTMODE, SETUTMODE. The second NULL codes for the
		/// GET and IS operations come later, at -1862..-1865, in reverse order from ISUTMODE back
		/// to GETMAXIC.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETMAXIC =	-1854;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETMAXIC =	-1855;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETCID =	-1856;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETCID =	-1857;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETEMODT =	-1858;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETEMODT =	-1859;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_ISUTMODE =	-1860;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETUTMODE =	-1861;
		public const int ERROR_CAPTURECONFIGURATION_NULL_UNITTESTMODE_ISUTMODE =	-1862;
		public const int ERROR_CAPTURECONFIGURATION_NULL_EXPECTEDMODULETYPE_GETEMODT =	-1863;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLID_GETCID =			-1864;
		public const int ERROR_CAPTURECONFIGURATION_NULL_MAXITEMCOUNT_GETMAXIC =	-1865;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NAME_SETCCMDNAME =			-1866;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_SETCCMDNAME =-1867;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_SETCCMDNAME =	-1868;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_SETCCMDNAME =			-1869;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SETCCMDNAME =-1870;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_CCMDSET_SETCCMDNAME =	-1871;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_UPDATECCMD	=		-1872;
		public const int ERROR_CAPTURECONFIGURATION_NULL_NAME_UPDATECCMD	=		-1873;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CONTROLCOMMANDSET_UPDATECCMD =	-1874;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_UPDATECCMD	=	-1875;
		public const int ERROR_CAPTURECONFIGURATION_INDEXOUTOFRANGE_UPDATECCMD	=	-1876;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_CCMDSET_UPDATECCMD =	-1877;
		public const int ERROR_CAPTURECONFIGURATION_NULL_VALUE_UPDATECCMD =			-1878;
		public const int ERROR_CAPTURECONFIGURATION_NULL_TYPE_UPDATECCMD	=		-1879;
		/// <summary>
		/// GETCAPTUREERROR has STL_ERROR, NULL_QUERY and NULL_CAPCONFIGHANDLE codes at
		/// -1880..-1882. The three REFERENCEDSYMBOL operations at -1883..-1885 have only an
		/// STL_ERROR code each.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETCAPTUREERROR =		-1880;
		public const int ERROR_CAPTURECONFIGURATION_NULL_QUERY_GETCAPTUREERROR =	-1881;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_GETCAPTUREERROR =	-1882;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_ADDREFERENCEDSYMBOL =	-1883;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETREFERENCEDSYMBOL =	-1884;
		public const int ERROR_CAPTURECONFIGURATION_STL_ERROR_GETNUMREFERENCEDSYMBOLS =	-1885;
		/// <summary>
		/// SERIALIZE has two codes, -1886 and -1887, while DESERIALIZE has one, -1890. The
		/// SWPRINTFS and SWSCANFS failure codes sit between them at -1888 and -1889.
		/// </summary>
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_SERIALIZE = -1886;
		public const int ERROR_CAPTURECONFIGURATION_NULL_BUF_SERIALIZE =			-1887;
		public const int ERROR_CAPTURECONFIGURATION_SWPRINTFS_FAILURE =				-1888;
		public const int ERROR_CAPTURECONFIGURATION_SWSCANFS_FAILURE =				-1889;
		public const int ERROR_CAPTURECONFIGURATION_NULL_CAPCONFIGHANDLE_DESERIALIZE =	-1890;
		
		//
		// Assigned Ranges: -2000 -> -2999
		//
		public const int ERROR_JAVACAPTURE_START =									-2000;
		/// <summary>
		/// JAVACAPTURE defines -2000..-2027, and its END is -2999, spanning a 1000-number header. A
		/// bounded test of -2999 &lt;= v &lt;= -2000 therefore also matches -2028..-2998, none of
		/// which has a name.
		/// </summary>
		public const int ERROR_JAVACAPTURE_INITIALIZATION_FAILURE =					-2001;
		public const int ERROR_JAVACAPTURE_EMPTY_DLLPATH =							-2002;
		public const int ERROR_JAVACAPTURE_NULL_DLLPATH =							-2003;
		public const int ERROR_JAVACAPTURE_NULL_CONTROLINFO_CAPTURE =				-2004;
		public const int ERROR_JAVACAPTURE_NULL_CONTROLINFO_WRITE =					-2005;
		public const int ERROR_JAVACAPTURE_COULD_NOT_GENERATESNAPSHOT =				-2006;
		public const int ERROR_JAVACAPTURE_COULD_NOT_WRITESNAPSHOT =				-2007;
		public const int ERROR_JAVACAPTURE_COULD_NOT_GET_JAVAENV =					-2008;
		public const int ERROR_JAVACAPTURE_COULD_NOT_CREATESNAPSHOTGENERATOR =		-2009;
		public const int ERROR_JAVACAPTURE_COULD_NOT_WRITEJAVAINFO =				-2010;
		public const int ERROR_JAVACAPTURE_NULL_MASTERLIST =						-2011;
		public const int ERROR_JAVACAPTURE_NULL_COMPONENT =							-2012;
		public const int ERROR_JAVACAPTURE_NULL_TOPLEVELWINDOW =					-2013;
		public const int ERROR_JAVACAPTURE_CAPTURE_FAILED =							-2014;
		public const int ERROR_JAVACAPTURE_TRANSIENT_TOPLEVELWINDOW =				-2015;
		public const int ERROR_JAVACAPTURE_NULL_CAPTUREDWINDOW =					-2016;
		public const int ERROR_JAVACAPTURE_CAPTURETHREAD_FAILED_INVOKE =			-2017;
		public const int ERROR_JAVACAPTURE_CAPTURETHREAD_FAILED_INTERRUPT =			-2018;
		public const int ERROR_JAVACAPTURE_LISTVIEW_TIMEEXPIRED =					-2019;
		public const int ERROR_JAVACAPTURE_COULD_NOT_WRITE_LBINFO =					-2020;
		public const int ERROR_JAVACAPTURE_COULD_NOT_WRITE_CBINFO =					-2021;
		public const int ERROR_JAVACAPTURE_COULD_NOT_WRITE_SBINFO =					-2022;
		public const int ERROR_JAVACAPTURE_COULD_NOT_GETMENULABELS =				-2023;
		public const int ERROR_JAVACAPTURE_FOUNDTITLEBAR =							-2024;
		public const int ERROR_JAVACAPTURE_COULD_NOT_GETCAPTURECONFIGURATION=		-2025;
		public const int ERROR_JAVACAPTURE_COULD_NOT_GETITEMLABELS =				-2026;
		public const int ERROR_JAVACAPTURE_COULD_NOT_DOPOSTPROCESSING =             -2027;
		public const int ERROR_JAVACAPTURE_END =									-2999;

		//
		// Assigned Ranges: -3000 -> -3100
		//
		public const int ERROR_LOADTESTCAPTURE_START =								-3000;
		/// <summary>
		/// LOADTESTCAPTURE defines -3000..-3009, and its END is -3100. The POSTDATA, ACTIVITY and
		/// ERROR callbacks get PARSEANS/IPCFAIL pairs at -3001..-3006 in that order. Their PARSEMSG
		/// codes at -3007..-3009 go ACTIVITY, POSTDATA, ERROR instead, so ACTIVITY's PARSEMSG is
		/// -3007.
		/// </summary>
		public const int ERROR_LOADTESTCAPTURE_LOADTESTPOSTDATACALLBACK_PARSEANS =	-3001;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTPOSTDATACALLBACK_IPCFAIL =	-3002;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTACTIVITYCALLBACK_PARSEANS =	-3003;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTACTIVITYCALLBACK_IPCFAIL =	-3004;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTERRORCALLBACK_PARSEANS =		-3005;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTERRORCALLBACK_IPCFAIL =		-3006;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTACTIVITYCALLBACK_PARSEMSG =	-3007;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTPOSTDATACALLBACK_PARSEMSG =	-3008;
		public const int ERROR_LOADTESTCAPTURE_LOADTESTERRORCALLBACK_PARSEMSG =		-3009;
		/// <summary>
		/// -3100 is the most negative value in the class, so every code defined here falls within
		/// -3100 &lt;= v &lt;= -1.
		/// </summary>
		public const int ERROR_LOADTESTCAPTURE_END =								-3100;
	}
}
