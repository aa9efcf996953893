/*
 * Wraps a System.Version reported by a server and derives from it which features the client may
 * use. Most flags compare the wrapped version with a fixed threshold using >= or < and also
 * require IsDominationServer (major 1 or 2). Some split their thresholds by the 1.7 and 1.8
 * branches, and some read ProtocolVersion, AudioInputs or the other settable properties, which
 * start at defaults and must be assigned after construction. The relational operators pass both
 * sides through GetCodeVersion, which folds an odd minor under major 2 onto the even minor below
 * it. ==, Equals, GetHashCode and CompareTo compare the raw Version instead.
 */
using System;
using commonUtils;

namespace vi
{
	[Serializable]
	public class ВерсияСервера : ICloneable, IComparable
	{
		private Version version;
		public ВерсияСервера( int major, int minor, int build, int revision )
		{
			version = new Version( major, minor, build, revision );
		}

		public ВерсияСервера( int major, int minor, int build )
		{
			version = new Version( major, minor, build );
		}

		public ВерсияСервера( int major, int minor )
		{
			version = new Version( major, minor );
		}

		/// <summary>
		/// Parsing is done by Version, which throws when the string is not a valid version of two
		/// to four numbers.
		/// </summary>
		public ВерсияСервера( string version )
		{
			this.version = new Version( version );
		}

		public ВерсияСервера( Version version )
		{
			this.version = version;
		}

		/// <summary>
		/// Version() is 0.0 with Build and Revision undefined (-1), so IsDominationServer, этоNVR
		/// and every threshold flag are false.
		/// </summary>
		public ВерсияСервера()
		{
			version = new Version();
		}

		public int Major
		{
			get
			{
				return version.Major;
			}
		}

		public int Minor
		{
			get
			{
				return version.Minor;
			}
		}

		public int Build
		{
			get
			{
				return version.Build;
			}
		}

		public int Revision
		{
			get
			{
				return version.Revision;
			}
		}

		/// <summary>
		/// &amp;&amp; binds before ||, so this reads as (at least 1.1.0 and Domination) or at least
		/// 3.0.6. The second half passes 3.0.6 NVRs and any higher major without the Domination
		/// check.
		/// </summary>
		public bool ПоддерживаемВВодВывод => this >= new ВерсияСервера( 1, 1, 0 )
			&& IsDominationServer
			|| this >= new ВерсияСервера( 3, 0, 6 );

		public bool ПоддерживаемPTZ
			=> this >= new ВерсияСервера( 1, 0, 1 )
			&& IsDominationServer;

		public bool ПоддерживаемPTZ_ipCams
			=> this >= new ВерсияСервера( 1, 6, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемМакросы
			=> this >= new ВерсияСервера( 1, 1, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемСигналТревоги
			=> this >= new ВерсияСервера( 1, 0, 6 )
			&& IsDominationServer;

		public bool ПоддерживаемПолитикуБезопасности
			=> this >= new ВерсияСервера( 1, 1, 1 )
			&& IsDominationServer;

		/// <summary>
		/// Most flags combine with this check, so an NVR, whose major 3 already exceeds every 1.x
		/// threshold, does not pass them.
		/// </summary>
		public bool IsDominationServer {
			get {
				return
					Major == 1 ||
					Major == 2;
			}
		}

		public bool этоNVR {
			get {
				return version.Major == 3;
			}
		}

		public bool этоNVRсАрхивом {
			get {
				return
					this >= new ВерсияСервера( 3, 0, 6 )
					&& version.Major == 3;
			}
		}

		/// <summary>
		/// Looks only at Minor, whatever the major: 1.1, 2.1 and 3.1 qualify, while 1.0 and 3.0 do
		/// not.
		/// </summary>
		public bool ПоддерживаемЗоныДетекции {
			get {
				return
					version.Minor >= 1;
			}
		}

		public bool ПоддерживаемУстановкуРежимаЗаписиПриЭкспорте
			=> this >= new ВерсияСервера( 1, 1, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемMotionGraph
			=> this >= new ВерсияСервера( 1, 1, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемПлеер
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемFlush
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемИзменениеПорта
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемГромкость
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемВызовТревогиНаКамере
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемБуферПредзаписи
			=> this >= new ВерсияСервера( 1, 2, 0 )
			&& IsDominationServer;

		/// <summary>
		/// NVRs always get 3; otherwise only Minor and Build decide, whatever the major. Example:
		/// 1.0.5 gives 1, 1.2.2 gives 2, 1.2.3 gives 3, and 1.2 with an undefined Build (-1) gives
		/// 2.
		/// </summary>
		public int ItemRecordVersion {
			get {
				if( этоNVR )
					return 3;
				if( Minor < 1 ) //<1.1
					return 1;
				if( Minor < 2 || Minor == 2 && Build < 3 ) {
					// <1.2.3
					return 2;
				}
				return 3;

			}
		}

		/// <summary>
		/// AudioInputs must be set by the caller; with its default of 0 this is false.
		/// </summary>
		public bool IsPROorHL
			=> IsDominationServer
			&& this >= new ВерсияСервера( 1, 3, 0 )
			&& AudioInputs > 2;

		/// <summary>
		/// Can be set only inside the assembly; while it stays 0, ПоддерживаемСеть4 and
		/// IsNtpSupported are false.
		/// </summary>
		public int ProtocolVersion { get; internal set; }

		public bool IsDahua { get; set; }

		public int ВидеоканаловНаЧип { get; set; }

		public bool ЕстьПлатыЗахватаHL { get; set; }

		public int AudioInputs { get; set; }

		public bool SATA
			=> IsDominationServer
			&& this >= new ВерсияСервера( 1, 2, 3 );

		public bool ПоддерживаемExportMode
			=> this >= new ВерсияСервера( 1, 3, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамеры
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемРасширеннуюИнформациюОНосителях
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		/// <summary>
		/// Bounded on both sides and has no Domination check: 1.4.0 up to but not including 1.8.0.
		/// So 1.7.x passes, while 1.8.0 and any NVR fail.
		/// </summary>
		public bool ПоддерживаемСменныйНоситель
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& this < new ВерсияСервера( 1, 8, 0 );

		public bool ПоддерживаемСеть2
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемСеть4
			=> ProtocolVersion == 1;

		public bool ПоддерживаемSmartCardServis
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемPTZ3
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		public bool Поддерживаем_etSignalLost
			=> this >= new ВерсияСервера( 1, 4, 0 )
			&& IsDominationServer;

		public bool Поддерживаем_SMART
			=> this >= new ВерсияСервера( 1, 4, 4 )
			&& IsDominationServer;

		public bool ПоддерживаемGarnelio
			=> this >= new ВерсияСервера( 1, 4, 7 )
			&& IsDominationServer;

		public bool ПоддерживаемРаботуСоСменнымНосителемБольшеСуток
			=> this >= new ВерсияСервера( 1, 4, 7 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамерыAxisAudio
			=> this >= new ВерсияСервера( 1, 4, 8 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамерыHikVision892
			=> this >= new ВерсияСервера( 1, 5, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамерыEvveDex
			=> this >= new ВерсияСервера( 1, 5, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамерыSamsung
			=> this >= new ВерсияСервера( 1, 5, 3 )
			&& IsDominationServer;

		public bool ПоддерживаемIPКамерыRTSP
			=> this >= new ВерсияСервера( 1, 5, 5 )
			&& IsDominationServer;

		public bool ПоддерживаемDYNACOLOR
			=> this >= new ВерсияСервера( 1, 5, 6 )
			&& IsDominationServer;

		public bool ПоддерживаемHikMpx
			=> this >= new ВерсияСервера( 1, 5, 6 )
			&& IsDominationServer;

		public bool ПоддерживаемЗвукНаНеизвестныхRTSP
			=> this >= new ВерсияСервера( 1, 5, 6 )
			&& IsDominationServer;

		public bool ПоддерживаемBeward_N
			=> this >= new ВерсияСервера( 1, 5, 7 )
			&& IsDominationServer;

		public bool ПоддерживаемPrivacyZone
			=> this >= new ВерсияСервера( 1, 5, 8 )
			&& IsDominationServer;

		public bool ПоддерживаемMicroDigitalИBrickCom
			=> this >= new ВерсияСервера( 1, 5, 8 )
			&& IsDominationServer;

		public bool ПоддерживаемPanasonic_WV
			=> this >= new ВерсияСервера( 1, 5, 8 )
			&& IsDominationServer;

		public bool ПоддерживаемПереводAnalogIP
			=> this >= new ВерсияСервера( 1, 6, 0 )
			&& IsDominationServer;

		public bool ПоддерживаемGANZ
			=> this >= new ВерсияСервера( 1, 6, 1 )
			&& IsDominationServer;

		public bool ПоддерживаемACTi_TCM
			=> this >= new ВерсияСервера( 1, 6, 1 )
			&& IsDominationServer;

		public bool ПоддерживаемHUNT
			=> this >= new ВерсияСервера( 1, 6, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемSunell
			=> this >= new ВерсияСервера( 1, 6, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемEtrovision
			=> this >= new ВерсияСервера( 1, 6, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемSony
			=> this >= new ВерсияСервера( 1, 6, 2 )
			&& IsDominationServer;

		public bool ПоддерживаемGovLengthНаGarnelio
			=> this >= new ВерсияСервера( 1, 6, 3 )
			&& IsDominationServer;

		public bool ПоддерживаемNEVIO_HD
			=> this >= new ВерсияСервера( 1, 6, 4 )
			&& IsDominationServer;

		public bool Поддерживаем_URL2
			=> this >= new ВерсияСервера( 1, 6, 5 )
			&& IsDominationServer;

		public bool ПоддерживаемSurveon
			=> this >= new ВерсияСервера( 1, 6, 5 )
			&& IsDominationServer;

		public bool Поддерживаем_DetectorNotifycation
			=> this >= new ВерсияСервера( 1, 6, 5 )
			&& IsDominationServer;

		public bool Поддерживаем_IP_Dahua
			=> this >= new ВерсияСервера( 1, 6, 6, 6 )
			&& IsDominationServer;

		public bool Поддерживаем_DahuaNew
			=> this >= new ВерсияСервера( 1, 7, 0 )
			&& IsDominationServer;

		public bool Поддерживаем_НовыеSamsung
			=> this >= new ВерсияСервера( 1, 6, 6, 7 )
			&& IsDominationServer;

		public bool Поддерживаем_XMRegistrator
			=> this >= new ВерсияСервера( 1, 8, 4, 5 )
			&& IsDominationServer;

		/// <summary>
		/// On the 1.7 branch the 1.7 threshold applies, and any other version is checked against
		/// the 1.6 threshold, which 1.8 and later already exceed. Example: 1.7.0 fails here even
		/// though it is above 1.6.7. The other branched properties follow the same pattern.
		/// </summary>
		public bool Поддерживаем_EtrovisionPTZ {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 1 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 7 ) && IsDominationServer;
			}
		}

		public bool Поддерживаем_SonyPTZ {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 2, 5 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 7, 7 ) && IsDominationServer;
			}
		}

		public bool Поддерживаем_DahuaPTZ {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 2 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 7, 3 ) && IsDominationServer;
			}
		}

		public bool Поддерживаем_RViPTZ {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 2 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 7, 3 ) && IsDominationServer;
			}
		}

		public bool Поддерживаем_Beward_N_MJPEG {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 2, 8 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 8 ) && IsDominationServer;
			}
		}

		public bool Поддерживаем_SamsungPTZ {
			get {
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 2, 9 ) && IsDominationServer;
				return this >= new ВерсияСервера( 1, 6, 8, 1 ) && IsDominationServer;
			}
		}

		public bool TimeGapBug
			=> this < new ВерсияСервера( 1, 6, 5 )
			&& IsDominationServer;

		/// <summary>
		/// Groups as (Domination at 1.8.0 or later) or (NVR at 3.2.0 or later), because &amp;&amp;
		/// binds before ||.
		/// </summary>
		public bool Max32Cams
			=> this >= new ВерсияСервера( 1, 8, 0 )
			&& IsDominationServer || этоNVR
			&& this >= new ВерсияСервера( 3, 2, 0 );

		public bool MDR
			=> this >= new ВерсияСервера( 1, 8, 0 )
			&& IsDominationServer;

		public bool SupportManyDeltaMode
			=> this >= new ВерсияСервера( 1, 8, 2 )
			&& IsDominationServer;

		public bool SupportManyDeltaModeWithURL2
			=> this >= new ВерсияСервера( 1, 8, 5 )
			&& IsDominationServer;

		public bool Поддерживаем_IPCamGPIO {
			get {
				if( !IsDominationServer )
					return false;
				if( Branch18 )
					return this >= new ВерсияСервера( 1, 8, 2, 3 );
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 4, 25 );
				return this >= new ВерсияСервера( 1, 6, 9, 25 );
			}
		}

		public bool Поддерживаем_Onvif
			=> Поддерживаем_Onvif1
			|| Поддерживаем_Onvif2;

		public bool Поддерживаем_Onvif1
			=> new ВерсияСервера( 1, 8, 4, 4 ) <= this
			   && this <= new ВерсияСервера( 1, 8, 4, 7 )
			   && IsDominationServer;

		public bool Поддерживаем_Onvif2
			=> new ВерсияСервера( 1, 8, 4, 8 ) <= this
			   && IsDominationServer;

		public bool IsFullFrameSubscriptionRequired {
			get {
				return
						new ВерсияСервера( 1, 6, 0 ) > this
						&& IsDominationServer
					;
			}
		}

		public bool Branch17 {
			get {
				return IsDominationServer
					&& Minor == 7;
			}
		}

		public bool Branch18 {
			get {
				return IsDominationServer
					&& Minor == 8;
			}
		}

		public bool IsSupportHddHotExchange
			=> this >= new ВерсияСервера( 1, 8, 4, 5 )
			&& IsDominationServer;

		public bool RemoveUserBug {
			get {
				if( Branch18 )
					return this < new ВерсияСервера( 1, 8, 4, 2 );
				if( Branch17 )
					return this < new ВерсияСервера( 1, 7, 4, 10 );
				return this < new ВерсияСервера( 1, 6, 9, 5 )
						&& IsDominationServer;
			}
		}

		public bool SupportConnectedClientsList
			=> this >= new ВерсияСервера( 1, 8, 4, 7 )
			&& IsDominationServer;

		public bool SupportEthernetSpeedStatistic
			=> this >= new ВерсияСервера( 1, 8, 5 )
			&& IsDominationServer;

		public bool SupportUserMessages
			=> this >= new ВерсияСервера( 1, 8, 7 )
			&& IsDominationServer;

		public bool IsSupportTunneling
			=> this >= new ВерсияСервера( 1, 9, 9 )
			&& this < new ВерсияСервера( 2, 0, 0 )
			&& IsDominationServer;

		public bool SupportVideoAnalitics
			=> this >= new ВерсияСервера( 1, 8, 4, 6 )
			&& IsDominationServer;

		public bool IsNewSunnelCamsAPI {
			get {
				if( Branch18 )
					return this >= new ВерсияСервера( 1, 8, 6, 7 );
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 4, 20 );
				return this >= new ВерсияСервера( 1, 6, 9, 20 )
						&& IsDominationServer;
			}
		}

		public bool IsTxLimitSupported
			=> this >= new ВерсияСервера( 1, 8, 7, 2 )
			&& IsDominationServer;

		public bool IsUseTcpSupported {
			get {
				if( Branch18 )
					return this >= new ВерсияСервера( 1, 8, 8 );
				if( Branch17 )
					return this >= new ВерсияСервера( 1, 7, 5 );
				return this >= new ВерсияСервера( 1, 6, 10 )
						&& IsDominationServer;
			}
		}

		public bool IsFirmwareUpdateSupported
			=> this >= new ВерсияСервера( 1, 8, 9 )
			&& IsDominationServer;

		public bool IsSupportSNMPTrap
			=> this >= new ВерсияСервера( 1, 8, 9, 4 )
			&& IsDominationServer;

		public bool IsVideoAnalyticsForestallingSupported
			=> this >= new ВерсияСервера( 1, 8, 9, 5 )
			&& IsDominationServer;

		public bool IsVideoAnalyticsInMacrosSupported
			=> this >= new ВерсияСервера( 1, 8, 9, 6 )
			&& IsDominationServer;

		public bool IsBridgeServiceSupported
			=> this >= new ВерсияСервера( 1, 8, 9, 6 )
			&& IsDominationServer;

		public bool IsOwnAnalyticsSupported
			=> this >= new ВерсияСервера( 1, 9, 0, 0 )
			&& IsDominationServer;

		public bool IsDeepStorageSupported
			=> this >= new ВерсияСервера( 1, 9, 0, 0 )
			&& IsDominationServer;

		public bool IsNtpSupported
			=> ProtocolVersion == 1;

		public bool IsOnvifDetectorSupported
			=> this >= new ВерсияСервера( 2, 0, 0, 2 )
			&& IsDominationServer;

		public bool IsOnvifPrepositionSupported
			=> this >= new ВерсияСервера( 2, 0, 0, 2 )
			&& IsDominationServer;

		public bool IsOnvifGPIOSupported
			=> this >= new ВерсияСервера( 2, 0, 0, 4 )
			&& IsDominationServer;

		public bool CanOnvifPtzThroughtIPPTZ
			=> this >= new ВерсияСервера( 2, 0, 0, 5 )
			&& IsDominationServer;

		public bool IsOnvifRelaysOnlySuported
			=> this >= new ВерсияСервера( 2, 0, 1, 2 )
			&& IsDominationServer;

		public bool IsMacAddressSupported
			=> this >= new ВерсияСервера( 2, 0, 2, 1 )
			&& IsDominationServer;

		public bool IsCamEtnernetAdapterRebootUnnecessary
			=> this >= new ВерсияСервера( 2, 0, 2, 2 )
			&& IsDominationServer;

		public bool IsArchiveEncryptionSupported
			=> this >= new ВерсияСервера( 2, 0, 2, 6 )
			&& IsDominationServer;

		public bool IsTVTInterComSupported
			=> this >= new ВерсияСервера( 2, 0, 3, 2 )
			&& IsDominationServer;

		public bool IsMaxFrameSizeActual
			=> this >= new ВерсияСервера( 2, 0, 4, 2 )
			&& IsDominationServer;

		public bool IsVideoInputDeviceObsoleted
			=> this >= new ВерсияСервера( 2, 0, 4, 2 )
			&& IsDominationServer;

		/// <summary>
		/// Besides the version, only AudioInputs is copied, so ProtocolVersion, IsDahua,
		/// ВидеоканаловНаЧип and ЕстьПлатыЗахватаHL return to their defaults in the clone.
		/// </summary>
		public object Clone()
		{
			return new ВерсияСервера( (Version)version.Clone() ) {
				AudioInputs = AudioInputs
			};
		}

		/// <summary>
		/// A null or non-ВерсияСервера argument sorts before this instance. The raw Version is
		/// compared, so 2.1.0 sorts after 2.0.5 here, although the &lt; operator maps 2.1.0 to
		/// 2.0.0 and treats it as smaller.
		/// </summary>
		public int CompareTo( object obj )
		{
			var otherVersion = obj as ВерсияСервера;
			if( otherVersion == null )
				return 1;

			return version.CompareTo( otherVersion.version );
		}

		/// <summary>
		/// Raw Version equality, matching GetHashCode; the settable properties play no part.
		/// </summary>
		public override bool Equals( object obj )
		{
			var otherVersion = obj as ВерсияСервера;
			if( otherVersion == null )
				return false;

			return version.Equals( otherVersion.version );
		}

		public override int GetHashCode()
		{
			return version.GetHashCode();
		}

		/// <summary>
		/// Dahua takes precedence, then HL capture boards, then IsPROorHL. Example: IsDahua without
		/// HL boards, with ВидеоканаловНаЧип 4 and version 1.6.9, gives "1.6.9 D7 H264", and the
		/// same at 1.7.0 gives "1.7.0 D7".
		/// </summary>
		public override string ToString()
		{
			string str = version.ToString();
			if( IsDahua ) {
				if( ЕстьПлатыЗахватаHL ) {
					str += " D7 MJPEG";
				} else {
					str += ВидеоканаловНаЧип > 2 && version < new Version( 1, 7, 0 ) ? " D7 H264" : " D7";
				}
			} else if( ЕстьПлатыЗахватаHL ) {
				str += " HL";
			} else if( IsPROorHL ) {
				str += " PRO";
			}
			return str;
		}

		/// <summary>
		/// Version.ToString(fieldCount) throws if fieldCount is negative or exceeds the defined
		/// numbers, for example 3 on a version built from two numbers.
		/// </summary>
		public string ToString( int fieldCount )
		{
			return version.ToString( fieldCount );
		}

		/// <summary>
		/// Lets an instance be passed where a Version is expected, which is how GetCodeVersion
		/// receives both operands.
		/// </summary>
		public static implicit operator Version( ВерсияСервера v )
		{
			return
				v.version;
		}

		/// <summary>
		/// The casts to object keep the null checks from recursing into this operator. Two nulls
		/// are equal, and one null is not.
		/// </summary>
		public static bool operator ==( ВерсияСервера v1, ВерсияСервера v2 )
		{
			if( (object)v1 == null || (object)v2 == null )
				return (object)v1 == null && (object)v2 == null;

			return v1.version == v2.version;
		}

		public static bool operator !=( ВерсияСервера v1, ВерсияСервера v2 )
		{
			return !( v1 == v2 );
		}

		/// <summary>
		/// A null v1 throws ArgumentNullException. Both sides are mapped before comparing, so 2.1.3
		/// &lt; 2.0.5 is true, because 2.1.3 becomes 2.0.3.
		/// </summary>
		public static bool operator <( ВерсияСервера v1, ВерсияСервера v2 )
		{
			if( (object)v1 == null )
				throw new ArgumentNullException( "v1" );

			var v1_Code = GetCodeVersion(v1);
			var v2_Code = GetCodeVersion(v2);

			return v1_Code.CompareTo( v2_Code ) < 0;
		}

		public static bool operator <=( ВерсияСервера v1, ВерсияСервера v2 )
		{
			if( (object)v1 == null )
				throw new ArgumentNullException( "v1" );

			var v1_Code = GetCodeVersion( v1 );
			var v2_Code = GetCodeVersion( v2 );

			return v1_Code.CompareTo( v2_Code ) <= 0;
		}

		public static bool operator >( ВерсияСервера v1, ВерсияСервера v2 )
		{
			return v2 < v1;
		}

		public static bool operator >=( ВерсияСервера v1, ВерсияСервера v2 )
		{
			return v2 <= v1;
		}

		/// <summary>
		/// A null range gives false; otherwise the raw Version, not the mapped one, is passed to
		/// Contains.
		/// </summary>
		public bool InRange( VersionsRange range )
		{
			return range != null && range.Contains( version );
		}

		private static Version GetCodeVersion( Version version )
		{
			if( version.Major != 2 )
				return version;
			if( version.Minor % 2 == 0 )
				return version;

			if( version.Revision >= 0 )
				return new Version( version.Major, version.Minor - 1, version.Build, version.Revision );

			if( version.Build >= 0 )
				return new Version( version.Major, version.Minor - 1, version.Build );

			return new Version( version.Major, version.Minor - 1 );
		}
	}
}
