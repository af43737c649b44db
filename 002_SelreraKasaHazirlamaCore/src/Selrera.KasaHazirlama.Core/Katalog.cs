/*
 * Builds the catalog of setup items for a till machine as a list of IMadde objects: power, Windows
 * Update, notification and ad, built-in app, appearance, privacy and background, service and
 * till-specific entries, in that fixed order. The small static helpers wrap the item constructors
 * so each catalog entry is a single expression, and they fill in the derived parts, such as the
 * registry value kind, a service item's id and its section. Olustur receives the system
 * abstraction, which it hands to most items, and the detected system info, which picks edition-
 * and version-dependent entries. It also receives the installed-app list, which the app-removal
 * items receive, and it appends one item per startup program found at call time. YasakServisler is
 * a separate, case-insensitive set of service names that Olustur never references.
 */
using System.Collections.Generic;
using System.Linq;
using Selrera.KasaHazirlama.Core.Maddeler;
using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core;

/// <summary>
/// Kataloğu tek yerde kurar. Önce buradan okuyun; bir ayarı değiştirmek için yalnız bu sayfayı açın.
///
/// Katalogda yok, bilerek: Windows Update GÜVENLİK güncellemeleri, Güvenlik Merkezi,
/// Defender'ın kendisi, Güvenlik Duvarı çekirdeği, SmartScreen — kasa bunlara korumalı
/// olduğu için dokunmaz.
/// </summary>
public static class Katalog
{
    /// <summary>
    /// HKLM root of the Windows policy keys; several entries append a subkey to it, for example Pol
    /// + @"\DataCollection" or Pol + @"\System".
    /// </summary>
    const string Pol = @"HKLM\SOFTWARE\Policies\Microsoft\Windows";
    /// <summary>
    /// Built from Pol, so it expands to the policy WindowsUpdate key. The wu.surucu entry spells
    /// out Pol + @"\WindowsUpdate" instead, which gives the same string; a new-version rename has
    /// to change both forms.
    /// </summary>
    const string Wu = Pol + @"\WindowsUpdate";
    /// <summary>
    /// Per-user (HKCU) key. Values written under it apply to the account the process runs as, not
    /// to every user on the machine. The tips, Start suggestions, welcome screen, lock screen and
    /// silent-install entries all write here.
    /// </summary>
    const string Cdm = @"HKCU\Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager";
    /// <summary>
    /// Per-user Explorer Advanced key, shared by the Start recommendation, Copilot button, Cortana
    /// button, Task View and taskbar animation values below.
    /// </summary>
    const string Adv = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

    /// <summary>
    /// Shorthand for a DWORD registry value. For example, D(Wu, "ActiveHoursStart", 8) becomes a
    /// KayitDegeri with key Wu, name "ActiveHoursStart", value 8 and kind RegistryValueKind.DWord.
    /// The key string keeps its hive prefix (HKLM or HKCU) as written, and splitting it is left to
    /// KayitDegeri.
    /// </summary>
    static KayitDegeri D(string anahtar, string ad, int deger) =>
        new KayitDegeri(anahtar, ad, deger, RegistryValueKind.DWord);

    /// <summary>
    /// Shorthand for a REG_SZ value. It is used where Windows keeps a number as text, such as
    /// ScreenSaveActive "0" or FontSmoothing "2", so those values must go through S rather than D.
    /// </summary>
    static KayitDegeri S(string anahtar, string ad, string deger) =>
        new KayitDegeri(anahtar, ad, deger, RegistryValueKind.String);

    /// <summary>
    /// Display formatter for a power setting read back as an unsigned index: any non-zero value
    /// shows as "Açık" and zero as "Kapalı". For example, 1 gives "Açık" and 0 gives "Kapalı". Only
    /// the USB selective suspend entry uses it.
    /// </summary>
    static string AcikKapali(uint v) => v != 0u ? "Açık" : "Kapalı";

    /// <summary>
    /// Display formatter for the power-button action index. Indices 0 through 4 map to the five
    /// Turkish labels, and any other value falls through to its decimal text, so 7 shows as "7"
    /// instead of throwing. The guc.dugme entry targets 3, which this turns into "Kapat".
    /// </summary>
    static string DugmeEylemi(uint v) => v switch
    {
        0 => "Hiçbir şey yapma",
        1 => "Uyku",
        2 => "Hazırda beklet",
        3 => "Kapat",
        4 => "Ekranı kapat",
        _ => v.ToString(),
    };

    /// <summary>
    /// Forwards every argument to the KayitDefteriMaddesi constructor unchanged. Its only purpose
    /// is to make the catalog entries shorter. The params array lets one item carry any number of
    /// registry values; wu.etkin-saatler, for example, passes three. The two plain strings before
    /// it (simdi, hedef) are the labels shown for the item, such as "Açık" and "Kapalı". They are
    /// fixed text and are not read from the registry here.
    /// </summary>
    static KayitDefteriMaddesi _KayitDefteri(ISistem s, string kimlik, Bolum bolum, string baslik, string aciklama,
        Oneri oneri, string simdi, string hedef, params KayitDegeri[] d) =>
        new KayitDefteriMaddesi(s, kimlik, bolum, baslik, aciklama, oneri, simdi, hedef, d);

    /// <summary>
    /// Builds a service item whose id is "servis." followed by the service name, so "WSearch"
    /// becomes "servis.WSearch". Two entries for the same service would therefore share an id. The
    /// section is always Bolum.Servisler, and oneri defaults to Onerilen, so entries pass it only
    /// when they want IstegeBagli. W32Time passes Onerilen explicitly, which equals the default. No
    /// service name passed here in Olustur also appears in YasakServisler.
    /// </summary>
    static ServisMaddesi _Servis(ISistem s, string servis, ServisBaslangici hedef, string baslik, string aciklama,
        Oneri oneri = Oneri.Onerilen) =>
        new ServisMaddesi(s, "servis." + servis, servis, Bolum.Servisler, baslik, aciklama, oneri, hedef);

    /// <summary>
    /// Builds an app-removal item over the shared UygulamaListesi. Unlike the other helpers it
    /// takes no Bolum. The pattern list mixes exact package names ("Microsoft.BingNews") with
    /// entries wrapped in asterisks ("*CandyCrush*"); how each form is matched is decided inside
    /// UygulamaMaddesi.
    /// </summary>
    static UygulamaMaddesi _Uygulama(ISistem s, UygulamaListesi uygulamalar, string kimlik, string baslik,
        string aciklama, Oneri oneri, params string[] desen) =>
        new UygulamaMaddesi(s, uygulamalar, kimlik, baslik, aciklama, oneri, desen);

    /// <summary>Kataloğu kurar. <paramref name="acilisProgramlari"/> false ise açılış
    /// programı maddeleri eklenmez.</summary>
    public static List<IMadde> Olustur(ISistem s, SistemBilgisi bilgi, UygulamaListesi uygulamalar,
        bool acilisProgramlari = true)
    {
        // Captured by the Kosullu predicates of the two Windows Update entries that only apply
        // when this is false (365-day feature deferral and target version pinning). Those lambdas
        // read this local and ignore the predicate's own argument for the edition check.
        var ev = bilgi.HomeBaskisi;
        // Selects the widget entry (bildirim.widget). If AnaSurum is neither Windows 10 nor
        // Windows 11, both this flag and w10 are false, so both the widget and the news-feed
        // predicates evaluate to false.
        var w11 = bilgi.AnaSurum == WindowsAnaSurum.Windows11;
        // Selects the news-feed and Cortana button entries. It also picks the text in
        // wu.hedef-surum: the title and the ProductVersion value say "Windows 10" only when this
        // is true, and "Windows 11" in every other case, including an unrecognised version.
        var w10 = bilgi.AnaSurum == WindowsAnaSurum.Windows10;

        // The collection initializer fixes the order of the returned list: sections follow one
        // another as the dividers show, and entries inside a section keep their listed order. Some
        // numbers here can be checked by hand. Active hours start at 8 and end at 2, which wraps
        // past midnight to 18 hours (08:00 to 24:00 is 16, plus 2). SpecialPollInterval 21600 is 6
        // × 3600 seconds, the six hours in the title. DeferFeatureUpdatesPeriodInDays is 365. The
        // guc.dugme entry targets 3, which DugmeEylemi shows as "Kapat". Entries tagged with
        // YenidenBaslatmali or Kosullu are the values those calls return, and they still go
        // straight into this list.
        List<IMadde> k = new()
        {
            // ── Güç ──────────────────────────────────────────────────────
            new GucPlaniMaddesi(s),

            new GucAyariMaddesi("guc.uyku", "Uyku: hiçbir zaman",
                "Kasa yoğun olmayan saatte uykuya geçip sipariş / garson bağlantısını koparmasın.",
                Oneri.Onerilen, GucApi.Grup.Uyku, GucApi.Ayar.UykuSuresi, 0, null, GucApi.Sure),
            new GucAyariMaddesi("guc.hazirda-bekletme-suresi", "Hazırda bekletme süresi: hiçbir zaman",
                "Uzun beklemede kendiliğinden hazırda beklemeye geçmesin.",
                Oneri.Onerilen, GucApi.Grup.Uyku, GucApi.Ayar.HazirdaBeklemeSuresi, 0, null, GucApi.Sure),
            new GucAyariMaddesi("guc.ekran", "Ekran kapanmasın",
                "Kasa ekranı ve müşteri ekranı kararmasın.",
                Oneri.Onerilen, GucApi.Grup.Ekran, GucApi.Ayar.EkranKapanma, 0, null, GucApi.Sure),
            new GucAyariMaddesi("guc.disk", "Disk kapanmasın",
                "Mekanik diskli bilgisayarda ilk işlemde bekleme olmasın.",
                Oneri.Onerilen, GucApi.Grup.Disk, GucApi.Ayar.DiskKapanma, 0, null, GucApi.Sure),
            // En sık selektif askıya alma: Windows boşta kalan USB portunu kapatır, yazıcı /
            // terazi çeviricisi / barkod okuyucu kopar. Sahadaki "yazıcı arada bir gidiyor"
            // şikâyetinin klasik nedeni; varsayılan seçili.
            new GucAyariMaddesi("guc.usb-secici", "USB seçici askıya alma: kapalı",
                "Windows boşta kalan USB bağlantı noktasını kapatır; yazıcı, terazi çeviricisi, barkod okuyucu kopar. Sahadaki \"yazıcı arada bir gidiyor\" şikayetinin en sık nedeni.",
                Oneri.Onerilen,
                GucApi.Grup.Usb, GucApi.Ayar.UsbSeciciAskiya, 0, 0u, AcikKapali),
            new UsbGucYonetimiMaddesi(),
            new GucAyariMaddesi("guc.dugme", "Güç düğmesi: bilgisayarı kapat",
                "Düğmeye basılınca uyku yerine düzgün kapansın.",
                Oneri.Onerilen, GucApi.Grup.Dugmeler, GucApi.Ayar.GucDugmesi, 3, 3u, DugmeEylemi),
            _KayitDefteri(s, "guc.hizli-baslatma", Bolum.Guc,
                "Hızlı başlatma kapalı",
                "Hızlı başlatma tam kapanma yapmaz; kapatıp açınca USB aygıtlar (yazıcı, çevirici) tanınmayabilir.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKLM\SYSTEM\CurrentControlSet\Control\Session Manager\Power", "HiberbootEnabled", 0)).YenidenBaslatmali(),
            new HazirdaBeklemeMaddesi(s),
            // Rapor / etiket basarken müşteri ekranında ekran koruyucu çıkmasın.
            _KayitDefteri(s, "guc.ekran-koruyucu", Bolum.Guc, "Ekran koruyucu kapalı",
                "Müşteri ekranının önüne ekran koruyucu gelmesin.",
                Oneri.Onerilen, "Açık", "Kapalı",
                S(@"HKCU\Control Panel\Desktop", "ScreenSaveActive", "0")),

            // ── Windows Update ───────────────────────────────────────────
            _KayitDefteri(s, "wu.etkin-saatler", Bolum.WindowsUpdate,
                "Etkin saatler: 08:00 – 02:00",
                "Bu saatlerde güncelleme için yeniden başlatma yapılmaz (Windows en fazla 18 saate izin verir).",
                Oneri.Onerilen, "Ayarlanmamış", "08:00 – 02:00",
                D(Wu, "SetActiveHours", 1), D(Wu, "ActiveHoursStart", 8), D(Wu, "ActiveHoursEnd", 2)),
            _KayitDefteri(s, "wu.yeniden-baslatma", Bolum.WindowsUpdate,
                "Oturum açıkken otomatik yeniden başlatma yok",
                "Güncelleme indirilir ve kurulur ama kasa açıkken Windows kendiliğinden yeniden başlamaz.",
                Oneri.Onerilen, "Yeniden başlatabilir", "Başlatmaz",
                D(Pol + @"\WindowsUpdate\AU", "NoAutoRebootWithLoggedOnUsers", 1)),
            _KayitDefteri(s, "wu.surum-erteleme", Bolum.WindowsUpdate,
                "Büyük sürüm yükseltmesini 365 gün ertele",
                "Güvenlik güncellemeleri gelmeye devam eder; yalnız yıllık büyük sürüm (24H2 → 25H2 gibi) bir yıl gecikir.",
                Oneri.Onerilen, "Ertelenmiyor", "365 gün",
                D(Wu, "DeferFeatureUpdates", 1), D(Wu, "DeferFeatureUpdatesPeriodInDays", 365))
                .Kosullu(b => !ev),
            _KayitDefteri(s, "wu.hedef-surum", Bolum.WindowsUpdate,
                "Windows sürümünü sabitle (" + (w10 ? "Windows 10" : "Windows 11") + " " + bilgi.SurumAdi + ")",
                "Windows 10 → 11 kendiliğinden yükseltme teklifi ve büyük sürüm geçişi olmaz; güvenlik güncellemeleri devam eder.",
                Oneri.Onerilen, "Sabit değil", bilgi.SurumAdi ?? "",
                D(Wu, "TargetReleaseVersion", 1),
                S(Wu, "ProductVersion", w10 ? "Windows 10" : "Windows 11"),
                S(Wu, "TargetReleaseVersionInfo", bilgi.SurumAdi))
                .Kosullu(b => !ev && b.SurumAdi.Length > 0),
            _KayitDefteri(s, "wu.teslim-iyilestirme", Bolum.WindowsUpdate,
                "Güncellemeleri başka bilgisayarlara dağıtma",
                "Teslim İyileştirme bu bilgisayarı diğerlerine güncelleme sunucusu yapmasın (internet kotası, hız).",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Pol + @"\DeliveryOptimization", "DODownloadMode", 0)),
            _KayitDefteri(s, "wu.surucu", Bolum.WindowsUpdate,
                "Sürücüler Windows Update'ten değişmesin",
                "Yazıcı / terazi / dokunmatik sürücüsü kendiliğinden değişmez. Yeni sürücüleri de engeller; sorun yaşanan cihazda seçin.",
                Oneri.IstegeBagli, "Değişebilir", "Değişmez",
                D(Pol + @"\WindowsUpdate", "ExcludeWUDriversInQualityUpdate", 1)),

            // ── Bildirim + reklam ─────────────────────────────────────────
            _KayitDefteri(s, "bildirim.toast", Bolum.BildirimReklam,
                "Bildirim balonları kapalı",
                "Ekranın köşesinde çıkan bildirimler müşteri ekranının / satış ekranının üstüne düşmesin.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\PushNotifications", "ToastEnabled", 0)),
            _KayitDefteri(s, "bildirim.ipuclari", Bolum.BildirimReklam,
                "İpuçları ve öneriler kapalı",
                "\"Windows'u kullanırken ipuçları\" bildirimleri.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Cdm, "SubscribedContent-338389Enabled", 0), D(Cdm, "SoftLandingEnabled", 0),
                D(Cdm, "SubscribedContent-353694Enabled", 0), D(Cdm, "SubscribedContent-353696Enabled", 0)),
            _KayitDefteri(s, "bildirim.baslat-onerileri", Bolum.BildirimReklam,
                "Başlat menüsünde öneri / reklam yok",
                "Başlat menüsündeki önerilen uygulamalar ve web siteleri.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Cdm, "SubscribedContent-338388Enabled", 0), D(Cdm, "SystemPaneSuggestionsEnabled", 0),
                D(Adv, "Start_IrisRecommendations", 0)),
            _KayitDefteri(s, "bildirim.hosgeldin", Bolum.BildirimReklam,
                "\"Windows'tan en iyi şekilde yararlanın\" ekranı yok",
                "Güncellemeden sonra açılan tam ekran tanıtım / hesap bağlama ekranı.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Cdm, "SubscribedContent-310093Enabled", 0),
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\UserProfileEngagement", "ScoobeSystemSettingEnabled", 0)),
            _KayitDefteri(s, "bildirim.kilit-ekrani", Bolum.BildirimReklam,
                "Kilit ekranında reklam / ilginç bilgi yok",
                "Kilit ekranındaki Windows Spotlight metinleri.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Cdm, "RotatingLockScreenOverlayEnabled", 0), D(Cdm, "SubscribedContent-338387Enabled", 0)),
            _KayitDefteri(s, "bildirim.sessiz-kurulum", Bolum.BildirimReklam,
                "Kendiliğinden uygulama / oyun kurulmasın",
                "Windows'un Candy Crush gibi tanıtım uygulamalarını kendiliğinden kurması.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Cdm, "SilentInstalledAppsEnabled", 0), D(Cdm, "PreInstalledAppsEnabled", 0),
                D(Cdm, "OemPreInstalledAppsEnabled", 0), D(Cdm, "PreInstalledAppsEverEnabled", 0),
                D(@"HKLM\SOFTWARE\Policies\Microsoft\Windows\CloudContent", "DisableWindowsConsumerFeatures", 1)),
            _KayitDefteri(s, "bildirim.widget", Bolum.BildirimReklam,
                "Pencere öğeleri (haber, hava durumu) kapalı",
                "Görev çubuğundaki haber paneli; internet ve bellek kullanır.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKLM\SOFTWARE\Policies\Microsoft\Dsh", "AllowNewsAndInterests", 0)).Kosullu(b => w11),
            _KayitDefteri(s, "bildirim.haberler", Bolum.BildirimReklam,
                "Haberler ve İlgi Alanları kapalı",
                "Görev çubuğundaki hava durumu / haber paneli.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Pol + @"\Windows Feeds", "EnableFeeds", 0)).Kosullu(b => w10),
            _KayitDefteri(s, "bildirim.copilot", Bolum.BildirimReklam,
                "Copilot kapalı",
                "Görev çubuğundaki Copilot düğmesi ve kısayolu.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKCU\Software\Policies\Microsoft\Windows\WindowsCopilot", "TurnOffWindowsCopilot", 1),
                D(@"HKLM\SOFTWARE\Policies\Microsoft\Windows\WindowsCopilot", "TurnOffWindowsCopilot", 1),
                D(Adv, "ShowCopilotButton", 0)),
            _KayitDefteri(s, "bildirim.cortana-dugmesi", Bolum.BildirimReklam,
                "Cortana düğmesi gizli", "Görev çubuğundaki Cortana düğmesi.",
                Oneri.Onerilen, "Görünüyor", "Gizli", D(Adv, "ShowCortanaButton", 0)).Kosullu(b => w10),
            _KayitDefteri(s, "bildirim.arama-kutusu", Bolum.BildirimReklam,
                "Görev çubuğunda arama: yalnız simge",
                "Geniş arama kutusu yerine küçük simge; görev çubuğu satış ekranına yer bıraksın.",
                Oneri.Onerilen, "Arama kutusu", "Simge", D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Search", "SearchboxTaskbarMode", 1)),
            _KayitDefteri(s, "bildirim.gorev-gorunumu", Bolum.BildirimReklam,
                "Görev Görünümü düğmesi gizli",
                "Görev çubuğundaki sanal masaüstü düğmesi.",
                Oneri.Onerilen, "Görünüyor", "Gizli", D(Adv, "ShowTaskViewButton", 0)),
            _KayitDefteri(s, "bildirim.web-arama", Bolum.BildirimReklam,
                "Başlat aramasında web (Bing) sonuçları yok",
                "Başlat menüsünde arama yalnız bu bilgisayarda yapılır; daha hızlı, internet kullanmaz.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKCU\Software\Policies\Microsoft\Windows\Explorer", "DisableSearchBoxSuggestions", 1),
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Search", "BingSearchEnabled", 0)),
            _KayitDefteri(s, "bildirim.reklam-kimligi", Bolum.BildirimReklam,
                "Reklam kimliği kapalı",
                "Uygulamalara kişiselleştirilmiş reklam kimliği verilmez.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Pol + @"\AdvertisingInfo", "DisabledByGroupPolicy", 1)),
            _KayitDefteri(s, "bildirim.edge-arka-plan", Bolum.BildirimReklam,
                "Edge arka planda çalışmasın",
                "Edge açılışta önceden yüklenmez ve kapatılınca arka planda kalmaz (bellek). Edge kullanılabilir, güncellenir.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKLM\SOFTWARE\Policies\Microsoft\Edge", "StartupBoostEnabled", 0),
                D(@"HKLM\SOFTWARE\Policies\Microsoft\Edge", "BackgroundModeEnabled", 0)),

            // ── Hazır uygulamalar ─────────────────────────────────────────
            _Uygulama(s, uygulamalar, "uyg.xbox", "Xbox uygulamaları", "Xbox, Oyun Çubuğu katmanları.",
                Oneri.Onerilen, "Microsoft.XboxApp", "Microsoft.GamingApp", "Microsoft.XboxGameOverlay",
                "Microsoft.XboxGamingOverlay", "Microsoft.XboxSpeechToTextOverlay", "Microsoft.Xbox.TCUI"),
            _KayitDefteri(s, "uyg.oyun-kaydi", Bolum.HazirUygulamalar,
                "Oyun Çubuğu ve oyun kaydı kapalı", "Arka planda ekran kaydı / Win+G katmanı.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Pol + @"\GameDVR", "AllowGameDVR", 0),
                D(@"HKCU\System\GameConfigStore", "GameDVR_Enabled", 0),
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\GameDVR", "AppCaptureEnabled", 0)),
            _Uygulama(s, uygulamalar, "uyg.oyunlar", "Oyunlar", "Solitaire, Candy Crush ve üreticinin koyduğu oyunlar.",
                Oneri.Onerilen, "Microsoft.MicrosoftSolitaireCollection", "*CandyCrush*", "*BubbleWitch*",
                "*MarchofEmpires*", "*Asphalt*", "*DisneyMagicKingdoms*", "*HiddenCity*", "*FarmVille*",
                "*RoyalRevolt*", "*Minecraft*"),
            _Uygulama(s, uygulamalar, "uyg.tanitim", "Tanıtım uygulamaları",
                "Spotify, TikTok, Netflix, Facebook vb. (çoğu yalnız kısayol / tanıtım).",
                Oneri.Onerilen, "*Spotify*", "*TikTok*", "*Disney*", "*Netflix*", "*PrimeVideo*", "*Facebook*",
                "*Instagram*", "*Twitter*", "*Duolingo*", "*PandoraMedia*", "*Flipboard*", "*Shazam*",
                "*AdobePhotoshopExpress*", "Clipchamp.Clipchamp", "*LinkedIn*"),
            _Uygulama(s, uygulamalar, "uyg.haber", "Haberler, Hava Durumu, Bing", "MSN haber / hava durumu / finans / spor uygulamaları.",
                Oneri.Onerilen, "Microsoft.BingNews", "Microsoft.BingWeather", "Microsoft.BingSearch", "Microsoft.BingFinance", "Microsoft.BingSports"),
            _Uygulama(s, uygulamalar, "uyg.yardim", "İpuçları, Yardım Al, Geri Bildirim, Office tanıtımı",
                "Kasada kullanılmayan yardım / tanıtım uygulamaları.",
                Oneri.Onerilen, "Microsoft.GetHelp", "Microsoft.Getstarted", "Microsoft.WindowsFeedbackHub",
                "Microsoft.MicrosoftOfficeHub", "Microsoft.Windows.DevHome", "Microsoft.PowerAutomateDesktop", "Microsoft.Todos"),
            _Uygulama(s, uygulamalar, "uyg.karma-gerceklik", "Karma Gerçeklik, 3B uygulamaları",
                "Karma Gerçeklik Portalı, 3B Görüntüleyici, Paint 3D.",
                Oneri.Onerilen, "Microsoft.MixedReality.Portal", "Microsoft.Microsoft3DViewer", "Microsoft.Print3D", "Microsoft.MSPaint"),
            _Uygulama(s, uygulamalar, "uyg.telefon", "Telefon Bağlantısı, Kişiler, Haritalar, Skype",
                "Kasada kullanılmayan iletişim uygulamaları.",
                Oneri.Onerilen, "Microsoft.YourPhone", "MicrosoftWindows.CrossDevice",
                "Microsoft.People", "Microsoft.WindowsMaps", "Microsoft.SkypeApp", "Microsoft.Messaging", "Microsoft.OneConnect", "Microsoft.Wallet"),
            _Uygulama(s, uygulamalar, "uyg.filmler", "Filmler ve TV", "Video kiralama / oynatma uygulaması (Medya Oynatıcı kalır).",
                Oneri.Onerilen, "Microsoft.ZuneVideo"),
            _Uygulama(s, uygulamalar, "uyg.teams", "Teams (kişisel / sohbet)", "Windows 11 ile gelen kişisel Teams sohbeti. İş Teams'i (MSTeams) kaldırılmaz.",
                Oneri.Onerilen, "MicrosoftTeams"),
            _Uygulama(s, uygulamalar, "uyg.copilot", "Copilot ve Cortana uygulamaları", "Yapay zeka asistanı uygulamaları.",
                Oneri.Onerilen, "Microsoft.Copilot", "Microsoft.Windows.Ai.Copilot.Provider", "Microsoft.549981C3F5F10"),
            _Uygulama(s, uygulamalar, "uyg.posta", "Posta ve Takvim, yeni Outlook", "Kasada e-posta okunmuyorsa.",
                Oneri.IstegeBagli, "microsoft.windowscommunicationsapps", "Microsoft.OutlookForWindows"),

            // ── Görünüm ───────────────────────────────────────────────────
            _KayitDefteri(s, "gorunum.efektler", Bolum.Gorunum,
                "Görsel efektler: en iyi performans (yazılar yumuşak kalır)",
                "Pencere animasyonları, gölgeler, sürüklerken pencere içeriği kapalı; yazı yumuşatma açık kalır. Oturumu kapatıp açınca etkili.",
                Oneri.Onerilen, "Windows'un seçimi", "En iyi performans",
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects", "VisualFXSetting", 3),
                new KayitDegeri(@"HKCU\Control Panel\Desktop", "UserPreferencesMask",
                    new byte[] { 0x90, 0x12, 0x03, 0x80, 0x10, 0x00, 0x00, 0x00 }, RegistryValueKind.Binary),
                S(@"HKCU\Control Panel\Desktop\WindowMetrics", "MinAnimate", "0"),
                S(@"HKCU\Control Panel\Desktop", "DragFullWindows", "0"),
                S(@"HKCU\Control Panel\Desktop", "FontSmoothing", "2"),
                D(Adv, "TaskbarAnimations", 0),
                D(Adv, "ListviewAlphaSelect", 0),
                D(Adv, "ListviewShadow", 0),
                D(@"HKCU\Software\Microsoft\Windows\DWM", "EnableAeroPeek", 0)).YenidenBaslatmali(),
            _KayitDefteri(s, "gorunum.saydamlik", Bolum.Gorunum, "Saydamlık efektleri kapalı",
                "Görev çubuğu / Başlat menüsü saydamlığı ekran kartını yorar.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "EnableTransparency", 0)),
            _KayitDefteri(s, "gorunum.arka-plan", Bolum.Gorunum,
                "Masaüstü arka planı: düz SELRERA mavisi",
                "Resim yerine düz renk (bellek, sade görünüm). Oturumu kapatıp açınca.",
                Oneri.IstegeBagli, "Resim", "Düz mavi",
                S(@"HKCU\Control Panel\Desktop", "WallPaper", ""),
                S(@"HKCU\Control Panel\Colors", "Background", "37 99 235")).YenidenBaslatmali(),

            // ── Gizlilik + arka plan ─────────────────────────────────────
            _KayitDefteri(s, "arka.telemetri", Bolum.ArkaPlan,
                "Tanılama verisi: en az (Gerekli)",
                "Microsoft'a giden kullanım verisi bu sürümün izin verdiği en düşük düzeye iner; geri bildirim soruları sorulmaz.",
                Oneri.Onerilen, "Varsayılan", "Gerekli",
                D(Pol + @"\DataCollection", "AllowTelemetry", 1),
                D(Pol + @"\DataCollection", "DoNotShowFeedbackNotifications", 1),
                D(@"HKCU\Software\Microsoft\Siuf\Rules", "NumberOfSIUFInPeriod", 0)),
            _KayitDefteri(s, "arka.etkinlik-gecmisi", Bolum.ArkaPlan,
                "Etkinlik geçmişi kapalı", "Açılan dosya / uygulama geçmişi tutulmaz ve gönderilmez.",
                Oneri.Onerilen, "Açık", "Kapalı",
                D(Pol + @"\System", "EnableActivityFeed", 0),
                D(Pol + @"\System", "PublishUserActivities", 0),
                D(Pol + @"\System", "UploadUserActivities", 0)),
            _KayitDefteri(s, "arka.arka-plan-uygulamalari", Bolum.ArkaPlan,
                "Store uygulamaları arka planda çalışmasın",
                "Açık olmayan Store uygulamaları (Hava Durumu, Haberler...) arka planda bellek / internet kullanmasın.",
                Oneri.Onerilen, "İzinli", "Kapalı",
                D(Pol + @"\AppPrivacy", "LetAppsRunInBackground", 2)),
            new ZamanlanmisGorevMaddesi("arka.gorev-telemetri", Bolum.ArkaPlan,
                "Telemetri zamanlanmış görevleri kapalı",
                "Uyumluluk değerlendirici, müşteri deneyimi programı, disk tanılama veri toplayıcı (gece çalışıp diski / işlemciyi yorar).",
                Oneri.Onerilen,
                @"\Microsoft\Windows\Application Experience\Microsoft Compatibility Appraiser",
                @"\Microsoft\Windows\Application Experience\ProgramDataUpdater",
                @"\Microsoft\Windows\Customer Experience Improvement Program\Consolidator",
                @"\Microsoft\Windows\Customer Experience Improvement Program\UsbCeip",
                @"\Microsoft\Windows\Autochk\Proxy",
                @"\Microsoft\Windows\DiskDiagnostic\Microsoft-Windows-DiskDiagnosticDataCollector",
                @"\Microsoft\Windows\Feedback\Siuf\DmClient",
                @"\Microsoft\Windows\Feedback\Siuf\DmClientOnScenarioDownload"),
            new ZamanlanmisGorevMaddesi("arka.gorev-harita", Bolum.ArkaPlan,
                "Harita güncelleme görevleri kapalı", "Çevrimdışı harita indirme / bildirim görevleri.",
                Oneri.Onerilen, @"\Microsoft\Windows\Maps\MapsUpdateTask", @"\Microsoft\Windows\Maps\MapsToastTask"),
            new ZamanlanmisGorevMaddesi("arka.gorev-xbox", Bolum.ArkaPlan,
                "Xbox oyun kaydı görevi kapalı", "Xbox kayıtlı oyun eşitleme görevi.",
                Oneri.Onerilen, @"\Microsoft\XblGameSave\XblGameSaveTask"),
            _KayitDefteri(s, "arka.onedrive", Bolum.ArkaPlan,
                "OneDrive kapalı", "OneDrive eşitlemesi çalışmaz. Müşteri OneDrive'a dosya yedekliyorsa seçmeyin.",
                Oneri.IstegeBagli, "Açık", "Kapalı",
                D(Pol + @"\OneDrive", "DisableFileSyncNGSC", 1)),

            // ── Hizmetler ─────────────────────────────────────────────────
            _Servis(s, "XblAuthManager", ServisBaslangici.DevreDisi, "Xbox Live Kimlik Doğrulama Yöneticisi", "Xbox oturumu."),
            _Servis(s, "XblGameSave", ServisBaslangici.DevreDisi, "Xbox Live Oyun Kaydetme", "Oyun kayıt eşitlemesi."),
            _Servis(s, "XboxNetApiSvc", ServisBaslangici.DevreDisi, "Xbox Live Ağ Hizmeti", "Xbox ağ bağlantısı."),
            _Servis(s, "XboxGipSvc", ServisBaslangici.DevreDisi, "Xbox Aksesuar Yönetimi", "Xbox oyun kumandası aksesuarları."),
            _Servis(s, "GameInputSvc", ServisBaslangici.DevreDisi, "GameInput hizmeti", "Oyun kumandası girişi."),
            _Servis(s, "DiagTrack", ServisBaslangici.DevreDisi, "Bağlı Kullanıcı Deneyimleri ve Telemetri", "Kullanım verisini Microsoft'a gönderen servis."),
            _Servis(s, "dmwappushservice", ServisBaslangici.DevreDisi, "WAP Anında İleti Yönlendirme", "Telemetri / cihaz yönetimi iletileri."),
            _Servis(s, "diagnosticshub.standardcollector.service", ServisBaslangici.DevreDisi, "Tanılama Merkezi Standart Toplayıcı", "Geliştirici tanılama verisi toplayıcı."),
            _Servis(s, "PcaSvc", ServisBaslangici.DevreDisi, "Program Uyumluluk Yardımcısı", "Eski programlar için uyumluluk uyarıları; arka planda izler."),
            _Servis(s, "WerSvc", ServisBaslangici.Elle, "Windows Hata Bildirimi", "Yalnız gerektiğinde çalışır (SelreraPOS'un kendi hata raporlaması ayrı)."),
            _Servis(s, "MapsBroker", ServisBaslangici.DevreDisi, "İndirilen Haritalar Yöneticisi", "Çevrimdışı haritalar."),
            _Servis(s, "lfsvc", ServisBaslangici.DevreDisi, "Coğrafi Konum", "Konum bilgisi kullanılmıyor (saat dilimi elle ayarlı)."),
            _Servis(s, "RetailDemo", ServisBaslangici.DevreDisi, "Perakende Tanıtım", "Mağaza vitrin kipi."),
            _Servis(s, "Fax", ServisBaslangici.DevreDisi, "Faks", "Faks gönderme / alma."),
            _Servis(s, "RemoteRegistry", ServisBaslangici.DevreDisi, "Uzak Kayıt Defteri", "Ağdan kayıt defterine erişim (güvenlik için de kapalı olmalı)."),
            _Servis(s, "WMPNetworkSvc", ServisBaslangici.DevreDisi, "Windows Media Player Ağ Paylaşımı", "Medya kitaplığını ağda paylaşma."),
            _Servis(s, "wisvc", ServisBaslangici.DevreDisi, "Windows Insider", "Önizleme sürümleri programı."),
            _Servis(s, "PhoneSvc", ServisBaslangici.DevreDisi, "Telefon Hizmeti", "Telefon Bağlantısı uygulaması için."),
            _Servis(s, "WalletService", ServisBaslangici.DevreDisi, "Cüzdan Hizmeti", "Windows Cüzdan."),
            _Servis(s, "SEMgrSvc", ServisBaslangici.Elle, "Ödemeler ve NFC/SE Yöneticisi", "Windows'un NFC ile ödeme özelliği (kasanın kart cihazını etkilemez)."),
            _Servis(s, "AJRouter", ServisBaslangici.DevreDisi, "AllJoyn Yönlendirici", "Akıllı ev cihazları iletişimi."),
            _Servis(s, "PeerDistSvc", ServisBaslangici.DevreDisi, "BranchCache", "Şirket ağında dosya önbelleği."),
            _Servis(s, "TrkWks", ServisBaslangici.DevreDisi, "Dağıtılmış Bağlantı İzleme İstemcisi", "Ağdaki taşınan dosyaların kısayollarını izler."),
            _Servis(s, "WpcMonSvc", ServisBaslangici.DevreDisi, "Ebeveyn Denetimleri", "Aile güvenliği."),
            _Servis(s, "autotimesvc", ServisBaslangici.DevreDisi, "Hücresel Saat", "Mobil ağdan saat alma (internet saati kullanılır)."),
            _Servis(s, "icssvc", ServisBaslangici.DevreDisi, "Windows Mobil Etkin Nokta", "Bilgisayarı Wi-Fi erişim noktası yapma."),
            _Servis(s, "wlpasvc", ServisBaslangici.Elle, "Yerel Profil Yardımcısı (eSIM)", "eSIM profilleri."),
            _Servis(s, "spectrum", ServisBaslangici.DevreDisi, "Windows Algılama Hizmeti", "Karma gerçeklik."),
            _Servis(s, "SharedRealitySvc", ServisBaslangici.DevreDisi, "Uzamsal Veri Hizmeti", "Karma gerçeklik."),
            _Servis(s, "MixedRealityOpenXRSvc", ServisBaslangici.DevreDisi, "Karma Gerçeklik OpenXR", "Karma gerçeklik."),
            _Servis(s, "perceptionsimulation", ServisBaslangici.DevreDisi, "Windows Algılama Benzetimi", "Karma gerçeklik."),
            _Servis(s, "WSearch", ServisBaslangici.DevreDisi, "Windows Search (dosya dizini)",
                "Diskteki dosyaları sürekli dizinler (disk / işlemci). Başlat'ta uygulama araması çalışır, dosya araması yavaşlar."),
            _Servis(s, "W32Time", ServisBaslangici.OtomatikGecikmeli, "Windows Saati: otomatik", "Saat internetten düzenli eşitlensin (fiş / rapor saatleri, lisans).",
                Oneri.Onerilen),
            _Servis(s, "SysMain", ServisBaslangici.DevreDisi, "SysMain (Superfetch)",
                "Sık kullanılan programları önceden belleğe yükler. SSD'li, az RAM'li cihazda kapatmak rahatlatabilir; ölçüp karar verin.",
                Oneri.IstegeBagli),
            _Servis(s, "CDPSvc", ServisBaslangici.DevreDisi, "Bağlı Cihazlar Platformu", "Telefonla eşleştirme, yakındaki cihazlarla paylaşım.", Oneri.IstegeBagli),
            _Servis(s, "bthserv", ServisBaslangici.DevreDisi, "Bluetooth Destek Hizmeti",
                "Bluetooth el terminali / yazıcı / kulaklık kullanılıyorsa seçmeyin.", Oneri.IstegeBagli),
            _Servis(s, "BTAGService", ServisBaslangici.DevreDisi, "Bluetooth Ses Ağ Geçidi", "Bluetooth kulaklık.", Oneri.IstegeBagli),
            _Servis(s, "WwanSvc", ServisBaslangici.DevreDisi, "Mobil Geniş Bant (WWAN)", "SIM kartlı (4G) modem kullanılıyorsa seçmeyin.", Oneri.IstegeBagli),
            _Servis(s, "WbioSrvc", ServisBaslangici.DevreDisi, "Windows Biyometrik Hizmeti", "Parmak izi / yüz tanıma ile Windows'a giriş yoksa.", Oneri.IstegeBagli),
            _Servis(s, "stisvc", ServisBaslangici.Elle, "Windows Görüntü Alma (WIA)", "Tarayıcı / kamera. Barkod okuyucuyu etkilemez.", Oneri.IstegeBagli),
            _Servis(s, "SSDPSRV", ServisBaslangici.DevreDisi, "SSDP Bulma", "Ağdaki cihazları otomatik bulma (IP ile tanımlı yazıcıyı etkilemez).", Oneri.IstegeBagli),
            _Servis(s, "upnphost", ServisBaslangici.DevreDisi, "UPnP Aygıt Ana Bilgisayarı", "Ağ cihazı bulma.", Oneri.IstegeBagli),
            _Servis(s, "fdPHost", ServisBaslangici.DevreDisi, "İşlev Bulma Sağlayıcısı Ana Bilgisayarı", "Ağda bilgisayar / yazıcı bulma.", Oneri.IstegeBagli),
            _Servis(s, "FDResPub", ServisBaslangici.DevreDisi, "İşlev Bulma Kaynak Yayını", "Bu bilgisayarı ağda görünür yapar.", Oneri.IstegeBagli),
            _Servis(s, "lltdsvc", ServisBaslangici.DevreDisi, "Bağlantı Katmanı Topoloji Bulma", "Ağ haritası.", Oneri.IstegeBagli),
            _Servis(s, "LanmanServer", ServisBaslangici.DevreDisi, "Sunucu (dosya / yazıcı paylaşımı)",
                "Bu bilgisayardan paylaşılan klasör ya da yazıcı yoksa. Yedeği ağdan başka bilgisayara alıyorsanız seçmeyin.",
                Oneri.IstegeBagli),

            // ── Kasa ───────────────────────────────────────────────────────
            new WindowsDiliMaddesi(s),
            new SaatDilimiMaddesi(s),
            _KayitDefteri(s, "kasa.saat-esitleme", Bolum.Kasa, "Saat eşitleme: 6 saatte bir",
                "Windows saati varsayılan olarak haftada bir eşitler; ucuz anakartlarda saat kayar.",
                Oneri.Onerilen, "Haftada bir", "6 saatte bir",
                D(@"HKLM\SYSTEM\CurrentControlSet\Services\W32Time\TimeProviders\NtpClient", "SpecialPollInterval", 21600)),
            new BolgeMaddesi(s),
            new DefenderMuafiyetiMaddesi(s),
            new GeciciDosyaMaddesi(),
        };

        // The flag defaults to true. Passing false leaves the catalog with only the fixed entries
        // above, which is the way to get a list that does not depend on what is currently
        // registered to run at startup.
        if (acilisProgramlari)
        {
            // Queries the machine through s when the catalog is built and appends one
            // AcilisProgramiMaddesi per element that Bul yields, so these always come after
            // GeciciDosyaMaddesi. If Bul finds nothing, no items are added. The Select is consumed
            // by AddRange right here, so a later call to Olustur rebuilds the list from a fresh
            // query.
            k.AddRange(AcilisProgramiMaddesi.Bul(s).Select(kk => new AcilisProgramiMaddesi(s, kk)));
        }

        // Each call returns a newly built list, and the caller owns it. Nothing is cached in this
        // static class, so the system info and app list passed in at that moment decide the
        // edition and version choices and the app items.
        return k;
    }

    /// <summary>Kasanın hiçbir zaman dokunmadığı sistem hizmetleri.</summary>
    public static readonly IReadOnlySet<string> YasakServisler = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
    {
        "WinDefend", "WdNisSvc", "Sense", "SecurityHealthService", "wscsvc", "mpssvc", "BFE", "SgrmBroker", "WdFilter",
        "wuauserv", "UsoSvc", "WaaSMedicSvc", "BITS", "DoSvc", "TrustedInstaller", "InstallService",
        "edgeupdate", "edgeupdatem", "CryptSvc", "EventLog", "Schedule", "RpcSs", "RpcEptMapper", "DcomLaunch",
        "PlugPlay", "Power", "ProfSvc", "gpsvc", "SamSs", "LSM", "Winmgmt", "KeyIso", "VaultSvc", "AppXSvc",
        "ClipSVC", "StateRepository", "CoreMessagingRegistrar", "BrokerInfrastructure", "SystemEventsBroker",
        "TimeBrokerSvc", "UserManager", "Themes", "WpnService", "Appinfo", "Dhcp", "Dnscache", "NlaSvc",
        "netprofm", "nsi", "LanmanWorkstation", "WlanSvc", "Wcmsvc", "iphlpsvc", "WinHttpAutoProxySvc",
        "Spooler", "PrintNotify", "Audiosrv", "AudioEndpointBuilder", "TabletInputService",
        "TextInputManagementService", "SCardSvr", "ScDeviceEnum", "SCPolicySvc", "CertPropSvc", "hidserv", "TapiSrv",
    };
}
