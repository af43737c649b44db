using System.Text.Json;
using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>Run anahtarındaki bir açılış programı: kök (HKCU / HKLM), değerin adı ve komutu.</summary>
public sealed record AcilisKaydi(string Kok, string Ad, string Komut);

/// <summary>
/// Bir açılış programını Görev Yöneticisi'nin yaptığı gibi kapatır: Run değerine dokunmaz,
/// aynı kökteki <c>StartupApproved\Run</c> altına aynı adla "kapalı" işareti yazar. Bu yüzden geri
/// alınabilir. İşaret Binary değerdir; ilk bayt 03 kapalı, 02 ya da değer yoksa açık.
/// </summary>
public sealed class AcilisProgramiMaddesi(ISistem sistem, AcilisKaydi kayit) : MaddeTabani(
    $"acilis.{kayit.Kok.ToLowerInvariant()}.{kayit.Ad}", Bolum.AcilisProgramlari, kayit.Ad, kayit.Komut,
    Oneri.IstegeBagli)
{
    private const string Run = @"\Software\Microsoft\Windows\CurrentVersion\Run";
    private const string Onay = @"\Software\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run";

    // ISistem değerleri listeleyemez; iki kökün Run değerleri tek PowerShell çağrısıyla JSON gelir.
    private const string BulKomutu = "$l = @(foreach ($k in 'HKCU', 'HKLM') { $a = Get-Item -LiteralPath " +
        "\"$($k):" + Run + "\" -ErrorAction SilentlyContinue; if ($a) { foreach ($n in $a.GetValueNames()) { " +
        "if ($n) { [ordered]@{ Kok = $k; Ad = $n; Komut = [string]$a.GetValue($n) } } } } }); " +
        "ConvertTo-Json -Compress -InputObject $l";

    public static List<AcilisKaydi> Bul(ISistem sistem)
    {
        var k = sistem.PowerShell(BulKomutu, 120);
        if (!k.Basarili)
            throw new InvalidOperationException("Açılış programları okunamadı: " + k.Cikti);
        return JsonSerializer.Deserialize<List<AcilisKaydi>>(
            k.Cikti.Split('\n').Last(l => l.TrimStart().StartsWith('['))) ?? [];
    }

    private string Anahtar => kayit.Kok + Onay;

    private bool Kapali() => sistem.KayitOku(Anahtar, kayit.Ad) is byte[] { Length: > 0 } b && b[0] == 3;

    public override MaddeDurumu Oku() => new(Kapali(), Kapali() ? "Kapalı" : "Açık", "Kapalı");

    /// <returns>Eski işaret (Base64); işaret yoksa boş.</returns>
    public override string Uygula()
    {
        var eski = sistem.KayitOku(Anahtar, kayit.Ad) is byte[] b ? Convert.ToBase64String(b) : "";
        // Görev Yöneticisi gibi: 03 00 00 00 ve kapatıldığı zaman (FILETIME).
        var kapali = new byte[] { 3, 0, 0, 0 }.Concat(BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc())).ToArray();
        sistem.KayitYaz(Anahtar, kayit.Ad, kapali, RegistryValueKind.Binary);
        return eski;
    }

    public override void GeriAl(string eskiDeger)
    {
        if (eskiDeger.Length == 0)
            sistem.KayitSil(Anahtar, kayit.Ad);
        else
            sistem.KayitYaz(Anahtar, kayit.Ad, Convert.FromBase64String(eskiDeger), RegistryValueKind.Binary);
    }
}
