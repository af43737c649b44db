/*
 * Excludes the SelreraPOS folders that exist on this machine from Defender scanning. Klasorler
 * filters three candidate paths down to existing directories. Mevcut reads the current exclusion
 * list into a case-insensitive set. Uygula adds only the missing folders and returns a JSON list
 * of them. GeriAl removes only the entries from that list that are still among the current
 * folders.
 */
namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// SelreraPOS klasörlerini Defender'ın gerçek zamanlı taramasından muaf sayar.
///
/// POS veritabanı ve program dosyaları her yazıldığında ve okunduğunda taranıyor; o tarama
/// satış ekranını uzatıyor. Defender'ı kapatmıyoruz, sadece bu klasörler taranmasın diyoruz.
/// Sadece var olan klasörler eklenir.
/// </summary>
public sealed class DefenderMuafiyetiMaddesi(ISistem sistem) : MaddeTabani("kasa.defender-muafiyet", Bolum.Kasa,
        "Defender: SelreraPOS klasörleri taramadan muaf", "Veritabanı ve program dosyaları her yazımda " +
        "taranmaz (hız). Defender açık kalır.", Oneri.Onerilen)
{
    private ISistem sistem = sistem;

    public static IEnumerable<string> Klasorler()
    {
        var pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var pd = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        // Three candidate locations are checked: two under Program Files and one under
        // ProgramData. Directories that do not exist are dropped.
        return new[] { Path.Combine(pf, "SELRERA", "SelreraPOS"), Path.Combine(pf, "SelreraPOS"),
                       Path.Combine(pd, "SELRERA", "SelreraPOS") }.Where(Directory.Exists);
    }

    /// <summary>
    /// The item applies only when SelreraPOS is installed and at least one folder exists.
    /// </summary>
    public override bool Gecerli(SistemBilgisi s) => s.SelreraPosKurulu && Klasorler().Any();

    private HashSet<string> Mevcut()
    {
        var k = sistem.PowerShell("(Get-MpPreference).ExclusionPath", 300);
        // Each output line is trimmed, and empty lines are dropped. Path casing is ignored, so a
        // folder listed with different casing still counts as excluded.
        return new HashSet<string>(k.Cikti.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
            StringComparer.OrdinalIgnoreCase);
    }

    public override MaddeDurumu Oku()
    {
        var muaf = Mevcut();
        // For example, with three existing folders and one already excluded, this shows "2 klasör
        // taranıyor".
        var taranan = Klasorler().Count(k => !muaf.Contains(k));
        return new MaddeDurumu(taranan == 0, taranan == 0 ? "Muaf" : $"{taranan} klasör taranıyor", "Muaf");
    }

    public override string Uygula()
    {
        // Sadece eklediklerimiz kaydedilir; GeriAl yalnızca onları kaldırır.
        var muaf = Mevcut();
        // Folders that are already excluded are left out, so GeriAl never removes an exclusion
        // this item did not add.
        var eklenecek = Klasorler().Where(k => !muaf.Contains(k)).ToList();
        foreach (var k in eklenecek)
        {
            var r = sistem.PowerShell("Add-MpPreference -ExclusionPath " + SistemYardimcilari.PsMetin(k), 300);
            if (!r.Basarili)
                throw new InvalidOperationException(r.Cikti);
        }
        // When nothing is added, the backup is "[]" and GeriAl removes nothing.
        return System.Text.Json.JsonSerializer.Serialize(eklenecek);
    }

    public override void GeriAl(string eskiDeger)
    {
        var kasa = Klasorler().ToHashSet(StringComparer.OrdinalIgnoreCase);
        // A "null" backup becomes an empty list.
        var eklenmis = System.Text.Json.JsonSerializer.Deserialize<List<string>>(eskiDeger) ?? [];
        // Only saved paths that are still current, existing SelreraPOS folders are removed.
        foreach (var k in eklenmis.Where(kasa.Contains))
        {
            var r = sistem.PowerShell("Remove-MpPreference -ExclusionPath " + SistemYardimcilari.PsMetin(k), 300);
            if (!r.Basarili)
                throw new InvalidOperationException(r.Cikti);
        }
    }
}
