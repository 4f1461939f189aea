/*
 * Builds a readable description of the running Windows version: a product or edition name, then
 * service pack text, then a major.minor.build number. finnProdukttype is the only public method.
 * It fills an OSVERSIONINFOEX through GetVersionEx and passes it to finnNTProdukttype, which
 * branches on the major version. Major version 5 is resolved from the minor version, product type
 * and suite mask bits, with GetSystemMetrics separating the 2003 R2 case. Major version 6 also
 * asks GetProductInfo for an edition code, which hentVistaProdukttype turns into text; a non-NT
 * platform or a failed native call gives an empty string.
 */
using System;
using System.Text;

namespace LingSpeak
{
    /// <summary>
    /// Class <c>OSInfo</c> vil gi en streng der OS og versjon er tegnsatt.
    /// </summary>
    public class OSInfo
    {
        #region Metoder og variabler
        /// <summary>
        /// Index passed to GetSystemMetrics in finn2003Servertype; any nonzero result there selects
        /// the R2 name.
        /// </summary>
        private const int SM_SERVERR2 = 89;

        /// <summary>
        /// Values compared against wProductType to tell workstation, domain controller and server
        /// apart; anything else counts as a server in finnVistaversjon and as unknown for major
        /// version 5.
        /// </summary>
        private const int VER_NT_WORKSTATION = 1;
        private const int VER_NT_DOMAIN_CONTROLLER = 2;
        private const int VER_NT_SERVER = 3;

        /// <summary>
        /// Single-bit flags tested against wSuiteMask with a bitwise AND, so several can be set at
        /// once and each test ignores the other bits.
        /// </summary>
        private const int VER_SUITE_SMALLBUSINESS = 1;
        private const int VER_SUITE_ENTERPRISE = 2;
        private const int VER_SUITE_TERMINAL = 16;
        private const int VER_SUITE_DATACENTER = 128;
        private const int VER_SUITE_SINGLEUSERTS = 256;
        private const int VER_SUITE_PERSONAL = 512;
        private const int VER_SUITE_BLADE = 1024;

        /// <summary>
        /// Major version numbers matched against dwMajorVersion in finnNTProdukttype; the version 6
        /// value also gates the 6.0-only names in the windows...For60 helpers.
        /// </summary>
        private const int VER_OS_NT4 = 4;
        private const int VER_OS_2K_XP_2K3 = 5;
        private const int VER_OS_VISTA_LONGHORN = 6;

        /// <summary>
        /// Edition codes received from GetProductInfo through its out parameter; the uint base type
        /// gives the native value room. Values that match no member still arrive and end in the
        /// default branch of hentVistaProdukttype.
        /// </summary>
        private enum enumProdukttype : uint
        {
            Business = 0x00000006,
            BusinessN = 0x00000010,
            ClusterServer = 0x00000012,
            DatacenterServer = 0x00000008,
            DatacenterServerCore = 0x0000000C,
            Enterprise = 0x00000004,
            EnterpriseN = 0x0000001B,
            EnterpriseServer = 0x0000000A,
            EnterpriseServerCore = 0x0000000E,
            EnterpriseServerIa64 = 0x0000000F,
            HomeBasic = 0x00000002,
            HomeBasicN = 0x00000005,
            HomePremium = 0x00000003,
            HomePremiumN = 0x0000001A,
            HomeServer = 0x00000013,
            ServerForSmallbusiness = 0x00000018,
            SmallbusinessServer = 0x00000009,
            SmallbusinessServerPremium = 0x00000019,
            StandardServer = 0x00000007,
            StandardServerCore = 0x0000000D,
            Starter = 0x0000000B,
            StorageEnterpriseServer = 0x00000017,
            StorageExpressServer = 0x00000014,
            StorageStandardServer = 0x00000015,
            StorageWorkgroupServer = 0x00000016,
            Undefined = 0x00000000,
            Unlicensed = 0xABCDABCD,
            Ultimate = 0x00000001,
            UltimateN = 0x0000001C,
            WebServer = 0x00000011
        };

        // Signatur til funksjonen <c>GetSystemMetrics</c>.
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        // Struct OSVERSIONINFOEX, ordnet som kilde.
        private struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Field order and sizes are what GetVersionEx fills when the struct is marshalled, so
            /// reordering or retyping fields shifts every value after the change. This first field
            /// must hold the struct size before the call.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// Service pack text is marshalled as an inline buffer of 128 characters;
            /// servicepakkeOgVersjon uses it only when wServicePackMajor is nonzero.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        // Signatur til C++funksjonen GetVersionEx.
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Metoden <c>finnProdukttype</c> vil finne OS og returnere OS-versjonen.
        /// </summary>
        /// <returns>OS versjon som <c>String</c>.</returns>
        public static String finnProdukttype()
        {
            // A new struct starts with every field at zero, so only the size field needs setting
            // before the native call.
            OSVERSIONINFOEX osVersjonsinfo = new OSVERSIONINFOEX();

            // GetVersionEx reads this size to decide how much of the struct it may fill; left at
            // zero, the call can fail and the method returns an empty string.
            osVersjonsinfo.dwOSVersionInfoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(OSVERSIONINFOEX));

            // Only the NT platform family is decoded; any other platform, or a failed
            // GetVersionEx, gives an empty string rather than an exception.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return "";
            else
                if (!GetVersionEx(ref osVersjonsinfo))
                    return ( "" );
                else
                    return ( finnNTProdukttype(ref osVersjonsinfo) );
        }

        /// <summary>
        /// Fills the out enum with an edition code for the given OS and service pack versions;
        /// finnVistaversjon returns an empty string when this reports failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool GetProductInfo(
                                       int osMajorVersion,
                                       int osMinorVersion,
                                       int spMajorVersion,
                                       int spMinorVersion,
                                       out enumProdukttype edition);

        /// <summary>
        /// Metoden <c>finnNTProdukttype</c> vil finne NT-produktversjon og returnere denne.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon som <c>String</c>.</returns>
        private static String finnNTProdukttype(ref OSVERSIONINFOEX osVersjonsinfo)
        {
            // Major version 4 is named directly, 5 and 6 go to helpers, and any other major
            // version, such as 10, falls to the default text with the version numbers still
            // appended.
            switch (osVersjonsinfo.dwMajorVersion)
            {
                case VER_OS_NT4:    // dwMajorVersion == 4.
                    return ("Windows NT 4" + servicepakkeOgVersjon(osVersjonsinfo));

                case VER_OS_2K_XP_2K3: // dwMajorVersion == 5.
                    return ( finn50versjon(ref osVersjonsinfo) );

                case VER_OS_VISTA_LONGHORN: // dwMajorVersion == 6., inkluderer nå Windows Server 2008
                    return ( finnVistaversjon(ref osVersjonsinfo) );
                default:
                    return ( "Unknown Windows Version" + servicepakkeOgVersjon(osVersjonsinfo) );
            }
        }

        /// <summary>
        /// Metoden <c>servicepakkeOgVersjon</c> vil finne OS Service Pack og versjonen og returnere strengen.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon om service pack og versjon som <c>String</c>.</returns>
        private static String servicepakkeOgVersjon(OSVERSIONINFOEX osVersjonsinfo)
        {
            // Service pack text comes first, then the version. For example, with wServicePackMajor
            // 0 and version 6.0.6000 the result is ", Version: 6.0.6000"; the leading comma lets
            // callers append it straight after a product name.
            StringBuilder bygger = new StringBuilder();

            if (osVersjonsinfo.wServicePackMajor != 0)
                bygger.Append(", " + osVersjonsinfo.szCSDVersion);

            bygger.Append(", Version: " + osVersjonsinfo.dwMajorVersion.ToString()
                                        + "." + osVersjonsinfo.dwMinorVersion.ToString()
                                        + "." + osVersjonsinfo.dwBuildNumber.ToString());

            return ( bygger.ToString() );
        }

        /// <summary>
        /// Metoden <c>finn50versjon</c> vil finne versjonen for OS med NT5 og gi versjonsinformasjonen.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon som <c>String</c>.</returns>
        private static String finn50versjon(ref OSVERSIONINFOEX osVersjonsinfo)
        {
            // Minor 0, 1 and 2 are decoded here. Other minor values, and minor 2 with an unmatched
            // product type, reach the unknown text after the switch, while minor 0 with an
            // unmatched product type returns an empty string.
            switch(osVersjonsinfo.dwMinorVersion)
            {
                case 0: // dwMinorVersion == 0.
                    switch (osVersjonsinfo.wProductType)
                    {
                        case VER_NT_WORKSTATION:
                            return ("Windows 2000 Professional" + servicepakkeOgVersjon(osVersjonsinfo));
                        case VER_NT_SERVER:
                            return ( finn2000Servertype(ref osVersjonsinfo, (servicepakkeOgVersjon(osVersjonsinfo))) );
                        case VER_NT_DOMAIN_CONTROLLER:
                            // The domain controller marker goes in front of the service pack and
                            // version text, giving for example "Windows 2000 Server Domain
                            // Controller, Version: 5.0.2195" when no service pack is installed.
                            return ( finn2000Servertype(ref osVersjonsinfo, (" Domain Controller" + servicepakkeOgVersjon(osVersjonsinfo))) );
                        default:
                            return ("");
                    }
                
		case 1: // dwMinorVersion == 1.
                    // Only the personal suite bit separates Home from Professional; every other
                    // mask gives Professional.
                    if ((osVersjonsinfo.wSuiteMask & VER_SUITE_PERSONAL) == VER_SUITE_PERSONAL)
                        return("Windows XP Home" + servicepakkeOgVersjon(osVersjonsinfo));
                    else
                        return("Windows XP Professional" + servicepakkeOgVersjon(osVersjonsinfo));

                case 2: // dwMinorVersion == 2.
                    switch (osVersjonsinfo.wProductType)
                    {
                         case VER_NT_WORKSTATION:
                              return ("Windows XP Professional x64" + servicepakkeOgVersjon(osVersjonsinfo));
                         case VER_NT_SERVER:
                              // Server and domain controller share the 2003 naming path and differ
                              // only in the detail text passed in.
                              return ( finn2003Servertype((servicepakkeOgVersjon(osVersjonsinfo))));
                         case VER_NT_DOMAIN_CONTROLLER:
                              return ( finn2003Servertype((" Domain Controller" + servicepakkeOgVersjon(osVersjonsinfo))) );
                    }
		    break;
            }

	    return "Unknown Windows Version" + servicepakkeOgVersjon(osVersjonsinfo);
        }

        /// <summary>
        /// Metoden <c>windowserversnavnFor60</c> returnerer navnet for Windows Server for Versjon 6.0.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Navn for Windows Server-versjon som <c>String</c>.</returns>
        private static String windowserversnavnFor60(OSVERSIONINFOEX osVersjonsinfo)
        {
            // Only version 6.0 gets the Longhorn label; any other minor version under major 6 is
            // named plain "Windows Server".
            if(osVersjonsinfo.dwMajorVersion == VER_OS_VISTA_LONGHORN && osVersjonsinfo.dwMinorVersion == 0)
	    {
		return "Windows Server (Longhorn)";
	    }
	    else
	    {
		return "Windows Server";
            }
	}

        /// <summary>
        /// Metoden <c>windowsnavnFor60</c> vil returnere navnet for Windows Version for Versjon 6.0.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Navn for Windows-versjon,Vista/Longhorn som <c>String</c>.</returns>
        private static String windowsnavnFor60(OSVERSIONINFOEX osVersjonsinfo)
        {
            // Version 6.0 is named Vista; later minor versions under major 6 get only the generic
            // "Windows" prefix and rely on the edition text for detail.
            if(osVersjonsinfo.dwMajorVersion == VER_OS_VISTA_LONGHORN && osVersjonsinfo.dwMinorVersion == 0)
	    {
		return "Windows Vista";
            }
            else
	    {
		return "Windows";
            }
	}

        /// <summary>
        /// Metoden <c>windowEditionFor60</c> vil returnere OS edisjonen for en Microsoft-versjon 6.0 produkt.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon som <c>String</c>.</returns>
        private static String windowEditionFor60(OSVERSIONINFOEX osVersjonsinfo)
        {
            // Used only when GetProductInfo reports the Unlicensed code. The personal suite bit
            // then picks the edition text, and versions other than 6.0 get an empty edition.
            if(osVersjonsinfo.dwMajorVersion == VER_OS_VISTA_LONGHORN && osVersjonsinfo.dwMinorVersion == 0)
	    {
		if((osVersjonsinfo.wSuiteMask & VER_SUITE_PERSONAL) == VER_SUITE_PERSONAL)
                {
			return "Home (Unlicenced)";
		}
		else
                {
		    return "Enterprise/Business (Unlicenced)";
		}
	    }
	    else
            {
                return "";
            }
	}

        /// <summary>
        /// Metoden <c>finnVistaversjon</c> vil finne versjonen for OS Vista/Longhorn og versjonsinformasjonen.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon som <c>String</c>.</returns>
        private static String finnVistaversjon(ref OSVERSIONINFOEX osVersjonsinfo)
	    {
            // The edition comes from GetProductInfo, while product type and service pack still
            // come from the GetVersionEx struct.
            enumProdukttype produkttype;

            // The OS version passed here comes from Environment.OSVersion rather than from the
            // struct, while the service pack numbers come from the struct.
            if (!GetProductInfo(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor,
                                osVersjonsinfo.wServicePackMajor, osVersjonsinfo.wServicePackMinor,
                                out produkttype))
                return "";

            switch (osVersjonsinfo.wProductType)
            {
                case VER_NT_WORKSTATION:
                    // An Unlicensed code carries no edition name, so the edition is derived from
                    // the suite mask instead. For example, 6.0 with HomePremium gives "Windows
                    // Vista Home Premium" plus the version text.
                    if (produkttype != enumProdukttype.Unlicensed)
                        return ( windowsnavnFor60(osVersjonsinfo) + " " + hentVistaProdukttype(produkttype) + servicepakkeOgVersjon(osVersjonsinfo) );
                    else
                        return ( windowsnavnFor60(osVersjonsinfo) + " " + windowEditionFor60(osVersjonsinfo) + servicepakkeOgVersjon(osVersjonsinfo) );
                default: // antar resten er servere...
                    // Domain controllers and any other non-workstation product type take the
                    // server naming, with the edition from the same product type mapping.
                    return ( windowserversnavnFor60(osVersjonsinfo) + " " + hentVistaProdukttype(produkttype) + servicepakkeOgVersjon(osVersjonsinfo) );
            }
	}

        /// <summary>
        /// Metoden <c>finn2000Servertype</c> hviler på suitemask for å identifisere flere
	/// forskjellige produkter i OS-familien Windows 2000 Server.
        /// </summary>
        /// <param name="<c>osVersjonsinfo</c>">Tilgangen til versjonsinfostrukturen.</param>
        /// <returns>Versjonsinformasjon for suite som <c>String</c>.</returns>
        private static String finn2000Servertype(ref OSVERSIONINFOEX osVersjonsinfo, String strengedetaljer)
        {
            // Checked in priority order, datacenter, then enterprise, then small business, so a
            // mask with several of these bits set takes the first match; with none set the plain
            // server name is used.
            if((osVersjonsinfo.wSuiteMask & VER_SUITE_DATACENTER) == VER_SUITE_DATACENTER)
            {
                return "Windows 2000 Datacenter Server" + strengedetaljer;
            }
            else if ( (osVersjonsinfo.wSuiteMask & VER_SUITE_ENTERPRISE) == VER_SUITE_ENTERPRISE )
            {
                return ( "Windows 2000 Advanced Server" + strengedetaljer );
            }
            else if ( (osVersjonsinfo.wSuiteMask & VER_SUITE_SMALLBUSINESS) == VER_SUITE_SMALLBUSINESS )
            {
                return ( "Windows 2000 Small Business Server" + strengedetaljer );
            }
            else
            {
                return ( "Windows 2000 Server" + strengedetaljer );
            }
        }

        /// <summary>
        /// Metoden <c>finn2003Servertype</c> sjekkker til GetSystemMetrics SM_SERVERR2-indeksen for å
        /// finne ut datamaskinens ekstra data i Windows Server-familien av OSer.
        /// </summary>
        /// <param name="<c>strengedetaljer</c>">Tilgangen til en eller flere andre informasjonsstrenger.</param>
        /// <returns>Versjonsinformasjon for Windows Server som <c>String</c>.</returns>
        private static String finn2003Servertype(String strengedetaljer)
        {
            // The caller has already built the service pack and version text, so this method only
            // picks the base name from the system metric.
            if (GetSystemMetrics(SM_SERVERR2) != 0)
                return ( "Windows Server 2003 R2" + strengedetaljer );
            else
                return ( "Windows Server 2003" + strengedetaljer );
        }

        /// <summary>
        /// Metoden <c>hentVistaProdukttype</c> vil hente produkttype for OSet
	/// og returnere navnet.
        /// </summary>
        /// <param name="<c>produkttype</c>">Produkttype som parameter.</param>
        /// <returns>Info om produktnavnet som <c>String</c>.</returns>
        private static String hentVistaProdukttype(enumProdukttype produkttype)
        {
            // Each declared edition maps to display text. Undefined has no case here, so it shares
            // the default branch with any code that is not a declared member.
            switch(produkttype)
            {
                case enumProdukttype.Business:
                    return "Business";
                case enumProdukttype.BusinessN:
                    return "Business N";
                case enumProdukttype.ClusterServer:
                    return "Cluster Server";
                case enumProdukttype.DatacenterServer:
                    return "Server Datacenter (full installation)";
                case enumProdukttype.DatacenterServerCore:
                    return "Server Datacenter (core installation)";
                case enumProdukttype.Enterprise:
                    return "Enterprise";
                case enumProdukttype.EnterpriseN:
                    return "Enterprise N";
                case enumProdukttype.EnterpriseServer:
                    return "Server Enterprise (full installation)";
                case enumProdukttype.EnterpriseServerCore:
                    return "Server Enterprise (core installation)";
                case enumProdukttype.EnterpriseServerIa64:
                    return "Server Enterprise for Itanium-based Systems";
                case enumProdukttype.HomeBasic:
                    return "Home Basic";
                case enumProdukttype.HomeBasicN:
                    return "Home Basic N";
                case enumProdukttype.HomePremium:
                    return "Home Premium";
                case enumProdukttype.HomePremiumN:
                    return "Home Premium N";
                case enumProdukttype.HomeServer:
                    return "Home Server";
                case enumProdukttype.ServerForSmallbusiness:
                    return "Server for Small Business";
                case enumProdukttype.SmallbusinessServer:
                    return "Small Business Server";
                case enumProdukttype.SmallbusinessServerPremium:
                    return "Small Business Server Premium";
                case enumProdukttype.StandardServer:
                    return "Server Standard (full installation)";
                case enumProdukttype.StandardServerCore:
                    return "Server Standard (core installation)";
                case enumProdukttype.Starter:
                    return "Starter";
                case enumProdukttype.StorageEnterpriseServer:
                    return "Storage Server Enterprise";
                case enumProdukttype.StorageExpressServer:
                    return "Storage Server Express";
                case enumProdukttype.StorageStandardServer:
                    return "Storage Server Standard";
                case enumProdukttype.StorageWorkgroupServer:
                    return "Storage Server Workgroup";
                case enumProdukttype.Ultimate:
                    return "Ultimate";
                case enumProdukttype.UltimateN:
                    return "Ultimate N";
                case enumProdukttype.WebServer:
                    return "Web Server";
                case enumProdukttype.Unlicensed:
                    return "Unlicenced";
                default:
                    return "An unknown product";
            }
        }
        #endregion
    }
}
