/*
 * Picks a translation INI from the system default locale and looks up display strings in it.
 * IniInitial turns the locale ID into hex text and looks it up in the Languages section of
 * LangFiles\AsMultiLang.ini, first under the full code and then under its last two digits. It
 * stores the resulting language file path in a static field. Translate reads the Translations
 * section of that file, so IniInitial has to run first, and any later call replaces the shared
 * path.
 */
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System;
using System.Reflection;

namespace FWUpdater
{
    class Multi_Language
    {
        #region --- Constant ---
        private const string _MainSection_ = "Languages";
        private const string _Translations_ = "Translations";
        private const string _DefaultLanguage_ = "English";
        #endregion

        #region --- Private Attributes ---
        /// <summary>
        /// Static so the static Translate can read the path that an instance call to IniInitial
        /// set; it is null until then.
        /// </summary>
        private static string m_LanguageFile = null;
        private string m_DefaultlanguageFile = null;
        #endregion

        #region --- Imported DLLs ---
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
                                StringBuilder lpReturnedString, uint nSize, string lpFileName);
        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();
        #endregion

        public static string g_szLCID = null;
        public static string g_szCountryName = null;
        
        #region --- Functions ---

        public void IniInitial(string szGadgetFolder)
        {
            string szLanguagePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)+@"\LangFiles";
            string szIniPath_AsMultiLang = szLanguagePath + "\\AsMultiLang.ini";
            m_DefaultlanguageFile = szLanguagePath + "\\English\\English.ini";

            try
            {
                // Convert gives lowercase hex without leading zeros, so 0x0c0a becomes "c0a", the
                // padding below makes it "0c0a", and its last two digits "0a" are the fallback
                // key.
                g_szLCID = Convert.ToString(GetSystemDefaultLCID(), 16);

                if (g_szLCID.Length < 4)
                    g_szLCID = "0"+g_szLCID;

                //System code ex:zh-TW: LCID=0x0404
                string strLocaleShort = g_szLCID.Substring(2, 2);

                StringBuilder sbLog = new StringBuilder(0xff);

                if (0 != GetPrivateProfileString(_MainSection_, g_szLCID, "", sbLog, 0xff, szIniPath_AsMultiLang))
                {
                    // The INI value is used both as folder and file name, so a value X gives
                    // LangFiles\X\X.ini; values longer than 254 characters are cut by the 0xff
                    // buffer.
                    m_LanguageFile = szLanguagePath +"\\"+ sbLog +"\\"+ sbLog + ".ini";
                    g_szCountryName = sbLog.ToString();

                } else if (0 != GetPrivateProfileString(_MainSection_, strLocaleShort, "", sbLog, 0xff, szIniPath_AsMultiLang))
                {
                    m_LanguageFile = szLanguagePath + "\\" + sbLog + "\\" + sbLog + ".ini";
                    g_szCountryName = sbLog.ToString();
                }
                else
                {
                    // When neither key is found, the English file path and the name "English" are
                    // used.
                    m_LanguageFile = m_DefaultlanguageFile;
                    g_szCountryName = _DefaultLanguage_;
                }

                // Either way the chosen path stays set; if the file is missing,
                // GetPrivateProfileString in Translate returns its default, so the key text itself
                // is shown.
                if (!File.Exists(m_LanguageFile))
                    return; // Language file doesn't exist

            }

            catch (Exception)
            {
                // On any failure, such as a locale code too short for Substring, the path keeps
                // whatever value it had before.
                return;
            }

            return;
        }

        public static string Translate(string szString)
        {
            StringBuilder szSB = new StringBuilder(255);

            // The key doubles as the default, so a missing translation returns the source text;
            // results are limited to 254 characters by the 255 buffer.
            GetPrivateProfileString(_Translations_, szString, szString, szSB, 255, m_LanguageFile);

            return szSB.ToString();
        }
        #endregion
    }
    
}
