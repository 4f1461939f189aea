using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Runtime.CompilerServices;
namespace LingSpeak {
    /// <summary>
    ///   En sterkt typet ressurs-klasse, for å slå opp lokaliserte strenger osv.
    /// </summary>
    // Denne klassen ble automatisk generert av StronglyTypedResourceBuilder.
    // For å legge til eller fjerne medlemmer, redigerer du .resx-filen og kjører 
    // deretter ResGen på nytt igjen med /str -alternativ, eller du kan bygge Visual 
    // Studio-prosjektet din.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Grafikkressurser {
        
        /// <summary>
        /// Built lazily on the first ResourceManager access and reused after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means lookups use the current thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        //Denne klasse skal ikke instansieres.
        internal Grafikkressurser() {
        }
        
        /// <summary>
        ///   Returnerer bufret ResourceManager-instans som benyttes av denne klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Without a lock two threads could each create a manager; both point at the same
                // resources, so only the last one is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded .resources name, namespace included,
                    // or lookups return null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LingSpeak.Grafikkressurser", typeof(Grafikkressurser).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overstyrer gjeldende tråds CurrentUICulture -egenskap for alle 
        ///   ressurssøk som benytter denne typesertingen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Søker etter et lokalisert bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ixrarel_logo_130x35 {
            get {
                // Returns null if no resource has this name; the cast then yields null instead of
                // failing.
                object obj = ResourceManager.GetObject("ixrarel_logo_130x35", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Søker etter et lokalisert ikon som er slik: (ikon).
        /// </summary>
        internal static System.Drawing.Icon LingSpeakikon {
            get {
                // The same icon is also read directly by name in the FormInnstillinger
                // constructor.
                object obj = ResourceManager.GetObject("LingSpeakikon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Søker etter et lokalisert bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap lingspell_about {
            get {
                object obj = ResourceManager.GetObject("lingspell_about", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
