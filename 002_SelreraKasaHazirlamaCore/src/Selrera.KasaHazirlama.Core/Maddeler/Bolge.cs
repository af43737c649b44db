/*
 * Two items set Windows to Turkish. The first reads the user language list, the display-language
 * override, the system locale, the culture, the home location and the system display language with
 * one PowerShell command that prints JSON. It then applies Turkish through a single long script
 * and returns the earlier state as JSON, which GeriAl checks tag by tag before restoring. The
 * second item changes only the current user's culture with Set-Culture. It reads the current name
 * from the HKCU registry and saves it as a plain string. Both items throw
 * InvalidOperationException when a PowerShell call reports failure.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Windows'u Türkçe kuruyor: ekran dili, Türkçe Q klavye, bölge, sistem yerel ayarı ve
/// karşılama ekranı. İngilizce gelen kasada hem menüler hem hatalar karışık görünüyordu.
///
/// Dil paketi Microsoft'tan iner: internet gerekir, 10-20 dakika sürebilir. Windows 10 21H2 ve
/// üstü; eskide Install-Language yok, o zaman komut açıkça söylüyor.
/// </summary>
public sealed class WindowsDiliMaddesi(ISistem sistem) : MaddeTabani("kasa.windows-dili", Bolum.Kasa,
        "Windows dili: Türkçe", "İngilizce gelen Windows'u Türkçe yapar: ekran dili, Türkçe Q klavye, " +
        "bölge, sistem yerel ayarı, karşılama ekranı. Dil paketi Microsoft'tan iner: internet gerekir, " +
        "10–20 dakika sürebilir. Yeniden başlatınca etkili olur.", Oneri.Onerilen)
{
    /// Ekran dili ve karşılama dili ancak yeniden oturum açınca değişiyor.
    public override bool YenidenBaslatmaGerekir => true;

    public const string Hedef = "tr-TR";

    /// <summary>
    /// Every PowerShell call in this item goes through this field, so reads and changes run on the
    /// same system abstraction.
    /// </summary>
    private ISistem sistem = sistem;

    /// <summary>
    /// This record is both the parsed result of OkuKomutu and the backup that Uygula returns. Its
    /// parameter names must match the JSON keys in OkuKomutu, or that value is left at its default.
    /// </summary>
    private sealed record Eski(string[] KullaniciDilleri, string? EkranDiliOnceligi, string SistemYerelAyari,
        string Bicim, int Konum, string? SistemEkranDili);

    /// <summary>
    /// Runs OkuKomutu and parses its output into the state record. It throws if the command fails
    /// or if nothing can be deserialized.
    /// </summary>
    private Eski Durum()
    {
        var k = sistem.PowerShell(OkuKomutu, 300);
        if (!k.Basarili)
            throw new InvalidOperationException(k.Cikti);
        // Only the last line that starts with '{' is parsed, so any text printed before the JSON
        // is skipped. If there is no such line, Last throws.
        return JsonSerializer.Deserialize<Eski>(k.Cikti.Split('\n').Last(l => l.TrimStart().StartsWith('{')))
            ?? throw new InvalidOperationException("Dil ayarları okunamadı");
    }

    public override MaddeDurumu Oku()
    {
        var d = Durum();
        // The override is used when it is non-empty, then the first user language, then "?". For
        // example, with no override and a list of ["en-US","tr-TR"], the screen counts as en-US.
        var ekran = d.EkranDiliOnceligi is { Length: > 0 } x ? x : d.KullaniciDilleri.FirstOrDefault() ?? "?";
        // The item counts as applied only when both the screen language and the system locale are
        // Turkish.
        return new MaddeDurumu(Turkce(ekran) && Turkce(d.SistemYerelAyari),
            $"Ekran {Ad(ekran)}, sistem {Ad(d.SistemYerelAyari)}", "Türkçe");
    }

    /// <summary>
    /// This matches "tr" exactly or any tag starting with "tr-", ignoring case. So "TR-tr" is true,
    /// while "tra" and "en-TR" are false.
    /// </summary>
    internal static bool Turkce(string etiket) =>
        etiket.Equals("tr", StringComparison.OrdinalIgnoreCase) ||
        etiket.StartsWith("tr-", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Unknown tags such as "?" are shown as they are instead of throwing.
    /// </summary>
    private static string Ad(string etiket)
    {
        try { return System.Globalization.CultureInfo.GetCultureInfo(etiket).DisplayName; }
        catch (System.Globalization.CultureNotFoundException) { return etiket; }
    }

    public override string Uygula()
    {
        var d = Durum();
        // Non-Turkish languages keep their order and are quoted for PowerShell. The script puts
        // tr-TR first and appends these after it. For example, ["en-US","tr"] becomes 'en-US'
        // after tr-TR.
        var diller = string.Join(", ", d.KullaniciDilleri.Where(d => !Turkce(d)).Select(SistemYardimcilari.PsMetin));

        // Dil paketi indirilir, Türkçe öne, öteki diller arkasından gelir. Ayarlar karşılama
        // ekranına ve yeni kullanıcılara da kopyalanır.
        var k = sistem.PowerShell("$ErrorActionPreference = 'Stop'; " +
            "if (-not (Get-Command Install-Language -ErrorAction SilentlyContinue)) { throw 'Bu Windows " +
            "sürümünde Install-Language yok (Windows 10 21H2 ve üstü gerekir). Ayarlar > Saat ve dil > Dil > Türkçe " +
            "ekleyin.' }; Install-Language tr-TR -CopyToSettings | Out-Null; $l = New-WinUserLanguageList tr-TR; " +
            $"foreach ($d in @({diller})) {{ $l.Add($d) }}; Set-WinUserLanguageList $l -Force; " +
            "Set-WinUILanguageOverride -Language tr-TR; Set-WinSystemLocale -SystemLocale tr-TR; " +
            "Set-Culture tr-TR; Set-WinHomeLocation -GeoId 235; " +
            "if (Get-Command Copy-UserInternationalSettingsToSystem -ErrorAction SilentlyContinue) { " +
            "Copy-UserInternationalSettingsToSystem -WelcomeScreen $true -NewUser $true }; 'tamam'", 3600);
        // Only the first 400 characters of the failure output go into the message.
        if (!k.Basarili)
            throw new InvalidOperationException("Türkçe dil yüklenemedi: " + Kisa(k.Cikti));
        // The state read before the script ran is returned, so GeriAl gets the pre-Turkish values.
        // On failure the exception is thrown instead and nothing is returned.
        return JsonSerializer.Serialize(d);
    }

    public override void GeriAl(string eskiDeger)
    {
        // Each tag must be two or three letters followed by optional hyphenated parts, because it
        // is placed in the script. For example, "en-US" passes, while "en';x" is rejected with
        // ArgumentException before any command runs.
        var d = JsonSerializer.Deserialize<Eski>(eskiDeger) ?? throw new InvalidOperationException("Yedek bozuk");
        // Ad PowerShell gövdesine tek tırnaklı olarak düşer; harf, rakam, tire dışında ne geçerse elle
        // yazılmış bir yedekte değiştirilmiş demektir.
        if (d.KullaniciDilleri.Append(d.SistemYerelAyari).Append(d.Bicim)
            .Concat(new[] { d.EkranDiliOnceligi, d.SistemEkranDili }.OfType<string>().Where(x => x.Length > 0))
            .Any(x => !Regex.IsMatch(x, @"^[A-Za-z]{2,3}(-[A-Za-z0-9]{2,8})*$")))
            throw new ArgumentException("Yedekte geçersiz dil adı");
        // The first language creates the list and Skip 1 adds the rest, so it is not added twice.
        // With an empty list, en-US is used and nothing more is added.
        var diller = string.Join(", ", d.KullaniciDilleri.Select(SistemYardimcilari.PsMetin));
        // An empty override is cleared rather than set. The system display language is restored
        // only when one was saved and the cmdlet exists.
        var k = sistem.PowerShell("$ErrorActionPreference = 'Stop'; " +
            $"$l = New-WinUserLanguageList {SistemYardimcilari.PsMetin(d.KullaniciDilleri.FirstOrDefault() ?? "en-US")}; " +
            $"foreach ($d in @({diller}) | Select-Object -Skip 1) {{ $l.Add($d) }}; " +
            "Set-WinUserLanguageList $l -Force; " +
            (d.EkranDiliOnceligi is { Length: > 0 } x
                ? $"Set-WinUILanguageOverride -Language {SistemYardimcilari.PsMetin(x)}; "
                : "Clear-WinUILanguageOverride; ") +
            $"Set-WinSystemLocale -SystemLocale {SistemYardimcilari.PsMetin(d.SistemYerelAyari)}; " +
            $"Set-Culture {SistemYardimcilari.PsMetin(d.Bicim)}; " +
            $"Set-WinHomeLocation -GeoId {d.Konum}; " +
            (d.SistemEkranDili is { Length: > 0 } s
                ? $"if (Get-Command Set-SystemPreferredUILanguage -ErrorAction SilentlyContinue) {{ Set-SystemPreferredUILanguage {SistemYardimcilari.PsMetin(s)} }}; "
                : "") +
            "'tamam'", 300);
        if (!k.Basarili)
            throw new InvalidOperationException(Kisa(k.Cikti));
    }

    /// <summary>
    /// Long text is cut to 400 characters and ends with an ellipsis.
    /// </summary>
    private static string Kisa(string s) => s.Length <= 400 ? s : s[..400] + "…";

    /// <summary>
    /// The override is null when reading it throws. The system display language is null when its
    /// cmdlet is missing. Both cases feed the empty checks in Oku and GeriAl.
    /// </summary>
    private const string OkuKomutu = "$o = [ordered]@{ KullaniciDilleri = @((Get-WinUserLanguageList) | " +
        "ForEach-Object { $_.LanguageTag }); EkranDiliOnceligi = $(try { (Get-WinUILanguageOverride).Name } catch { $null }); " +
        "SistemYerelAyari = (Get-WinSystemLocale).Name; Bicim = (Get-Culture).Name; Konum = (Get-WinHomeLocation).GeoId; " +
        "SistemEkranDili = $(if (Get-Command Get-SystemPreferredUILanguage -ErrorAction SilentlyContinue) " +
        "{ Get-SystemPreferredUILanguage } else { $null }) }; $o | ConvertTo-Json -Compress";
}

/// <summary>
/// Windows bölge biçimini Türkçe (Türkiye) yapar.
///
/// Sadece bu Windows hesabına etki eder. Sistem geneline (karşılama ekranı, yeni kullanıcılar)
/// uygulanmaz; kasada kullanılan hesap üzerindeki Türkçe biçim yeter.
/// </summary>
public sealed class BolgeMaddesi(ISistem sistem) : MaddeTabani("kasa.bolge", Bolum.Kasa,
        "Bölge biçimi: Türkçe (Türkiye)", "Tarih gg.aa.yyyy, ondalık virgül, para birimi TL. Bu Windows kullanıcısına uygulanır.",
        Oneri.Onerilen)
{
    private ISistem sistem = sistem;

    /// <summary>
    /// Only the current user's international settings are read here, matching the user scope of
    /// Set-Culture.
    /// </summary>
    private const string Anahtar = @"HKCU\Control Panel\International";

    /// <summary>Şu anki bölge. Yerel ayar adı ("tr-TR") kayıtta LocaleName olarak duruyor.</summary>
    private string Simdiki() => sistem.KayitOku(Anahtar, "LocaleName") as string ?? "";

    public override MaddeDurumu Oku()
    {
        var ad = Simdiki();
        // An empty registry value is shown as "Bilinmiyor" instead of being turned into a culture
        // name.
        var goster = ad.Length > 0 ? System.Globalization.CultureInfo.GetCultureInfo(ad).DisplayName : "Bilinmiyor";
        // Only "tr-TR" matches, ignoring case; a plain "tr" does not count as applied.
        return new MaddeDurumu(ad.Equals("tr-TR", StringComparison.OrdinalIgnoreCase), goster, "Türkçe (Türkiye)");
    }

    public override string Uygula()
    {
        var eski = Simdiki(); // boş olabilir: HKCU'da kendi bölgesi yazılı olmayan hesaplar var
        Ayarla("tr-TR");
        // The previous name is returned, possibly empty, and GeriAl uses it as the value to
        // restore.
        return eski;
    }

    public override void GeriAl(string eskiDeger)
    {
        // Eskisi bilinmiyorsa Türkçe'de kal.
        if (eskiDeger.Length > 0)
            Ayarla(eskiDeger);
    }

    private void Ayarla(string kultur)
    {
        // The culture name is placed into the command text, so it is checked against the same tag
        // pattern first.
        if (!Regex.IsMatch(kultur, @"^[A-Za-z]{2,3}(-[A-Za-z0-9]{2,8})*$"))
            throw new ArgumentException("Geçersiz bölge adı");
        var k = sistem.PowerShell("Set-Culture " + SistemYardimcilari.PsMetin(kultur), 300);
        if (!k.Basarili)
            throw new InvalidOperationException(k.Cikti);
    }
}
