using System.Text;

namespace Selrera.KasaHazirlama.Core;

/// <summary>
/// Aracın kasada bıraktığı her şeyin yeri: ProgramData\SELRERA\KasaHazirlama. Raporlar, ölçümler,
/// yedekler ve günlük burada durur.
/// </summary>
public static class VeriKlasoru
{
    /// <summary>Testler kendi geçici klasörünü verir; program hep ProgramData'yı kullanır.</summary>
    public static string Yol { get; internal set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SELRERA", "KasaHazirlama");

    public static string Raporlar => Path.Combine(Yol, "raporlar");
    public static string Yedekler => Path.Combine(Yol, "yedekler");
    public static string Olcumler => Path.Combine(Yol, "olcumler.csv");
    public static string GunlukDosyasi => Path.Combine(Yol, "gunluk.txt");

    /// <summary>Klasörleri oluşturur (varsa dokunmaz).</summary>
    public static void Hazirla()
    {
        Directory.CreateDirectory(Raporlar);
        Directory.CreateDirectory(Yedekler);
    }
}

/// <summary>Yapılan her işin satır satır kaydı. Yazılamazsa iş durmaz.</summary>
public static class Gunluk
{
    private static readonly object Kilit = new();

    public static void Yaz(string satir)
    {
        try
        {
            lock (Kilit)
            {
                Directory.CreateDirectory(VeriKlasoru.Yol);
                File.AppendAllText(VeriKlasoru.GunlukDosyasi,
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {satir}{Environment.NewLine}", Encoding.UTF8);
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { /* günlük yazılamadıysa iş sürer */ }
    }
}
