using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selrera.KasaHazirlama.Core.Tests;

/// <summary>Testlerin ortak hazırlığı: veri klasörü geçici bir yere taşınır.</summary>
internal static class Ortak
{
    /// <summary>
    /// Runs before any test, so no test ever reads or writes the real data folder; a fresh Guid
    /// keeps each run apart from earlier leftovers.
    /// </summary>
    [ModuleInitializer]
    internal static void Baslat() =>
        VeriKlasoru.Yol = Path.Combine(Path.GetTempPath(), "kasa-hazirlama-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The shifts must be on long: 256 &lt;&lt; 30 would overflow int. 8L &lt;&lt; 30 is
    /// 8,589,934,592 bytes.
    /// </summary>
    public static readonly SistemBilgisi Win11Pro =
        new("KASA1", WindowsAnaSurum.Windows11, "Pro", "24H2", 26100, "Intel", 8L << 30, 256L << 30, false);

    /// <summary>PowerShell'e -EncodedCommand ile giden komutun açık metni; başka komutta boş.</summary>
    public static string PowerShellKomutu(string argumanlar) =>
        argumanlar.Contains("-EncodedCommand ")
            ? Encoding.Unicode.GetString(Convert.FromBase64String(argumanlar.Split(' ').Last()))
            : "";

    /// <summary>Kasadaki gibi yanıt veren PowerShell: iki hazır uygulama kurulu, Windows İngilizce.</summary>
    public static KomutSonucu Yanitla(string dosya, string argumanlar)
    {
        var komut = PowerShellKomutu(argumanlar);
        if (komut.Contains("Get-AppxPackage -AllUsers |"))
            return new(0, "[\"Microsoft.XboxApp\",\"king.com.CandyCrushSaga\",\"Microsoft.WindowsCalculator\"]");
        if (komut.Contains("Get-WinUserLanguageList"))
            return new(0, "{\"KullaniciDilleri\":[\"en-US\"],\"EkranDiliOnceligi\":null,\"SistemYerelAyari\":\"en-US\"," +
                          "\"Bicim\":\"en-US\",\"Konum\":244,\"SistemEkranDili\":\"en-US\"}");
        // Commands not sent with -EncodedCommand give an empty text and land here, as success with
        // no output.
        return new(0, "");
    }

    /// <summary>App.Guvenli gibi: koşulu denetlenemeyen madde geçersiz sayılır.</summary>
    public static bool Guvenli(Func<bool> f)
    {
        // A throwing check is treated the same as a failed one.
        try { return f(); }
        catch (Exception) { return false; }
    }
}
