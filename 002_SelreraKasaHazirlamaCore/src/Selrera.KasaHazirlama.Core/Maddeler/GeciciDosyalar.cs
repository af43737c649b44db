namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Geçici dosyaları temizler — %TEMP% ve C:\Windows\Temp'teki 1 günden eski dosyalar.
///
/// Geri alınabilir madde değil: silinen dosyalar geri getirilemez.
/// </summary>
public sealed class GeciciDosyaMaddesi() : MaddeTabani("kasa.gecici-dosyalar", Bolum.Kasa,
        "Geçici dosyaları temizle", "Kullanıcının ve Windows'un TEMP klasöründeki 1 günden eski dosyalar. " +
        "Bir kerelik, geri alınamaz.", Oneri.IstegeBagli)
{
    public override bool GeriAlinabilir => false;

    private static IEnumerable<string> Klasorler() =>
        new[] { Path.GetTempPath(), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Temp") }
            .Where(Directory.Exists).Distinct(StringComparer.OrdinalIgnoreCase);

    private static IEnumerable<FileInfo> Dosyalar()
    {
        // Local time. A file last written 25 hours ago is included; one written 23 hours ago
        // stays.
        var sinir = DateTime.Now.AddDays(-1);
        // Reparse points are skipped so links inside TEMP are not followed, and unreadable folders
        // are passed over instead of throwing.
        var secenek = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true,
            AttributesToSkip = FileAttributes.ReparsePoint };
        return Klasorler().SelectMany(k => new DirectoryInfo(k).EnumerateFiles("*", secenek))
            .Where(f => f.LastWriteTime < sinir);
    }

    /// <summary>
    /// A file that disappears between listing and reading counts as 0.
    /// </summary>
    private static long Boyut() => Dosyalar().Sum(f => { try { return f.Length; } catch (IOException) { return 0L; } });

    public override MaddeDurumu Oku()
    {
        // Integer division rounds down: 52,428,799 bytes is 49 MB and still counts as clean.
        var mb = Boyut() / 1024 / 1024;
        // Her bilgisayarda bir miktar geçici dosya olur; 50 MB altı temiz sayılır.
        return new MaddeDurumu(mb < 50, $"{mb} MB", "Temiz");
    }

    public override string Uygula()
    {
        // Silinemeyen dosyalar sayılmasın diye sadece silineni topluyoruz.
        long bayt = 0;
        foreach (var f in Dosyalar())
        {
            // Length is read before Delete so only bytes that were actually removed are added.
            try { var b = f.Length; f.Delete(); bayt += b; }
            catch (IOException) { } // açık olan dosyalar kalır, sonraki çalıştırmada gider
            catch (UnauthorizedAccessException) { }
        }
        return $"{bayt / 1024 / 1024} MB silindi";
    }

    public override void GeriAl(string eskiDeger) =>
        throw new NotSupportedException("Silinen geçici dosyalar geri getirilemez.");
}
