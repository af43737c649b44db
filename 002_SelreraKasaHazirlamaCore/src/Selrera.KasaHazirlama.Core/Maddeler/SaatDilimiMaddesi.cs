namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Saat dilimini tzutil ile İstanbul'a ayarlar; fiş, rapor ve gün sonu saatleri buna göre yazılır.
/// </summary>
public sealed class SaatDilimiMaddesi(ISistem sistem) : MaddeTabani(
    "kasa.saat-dilimi", Bolum.Kasa,
    "Saat dilimi: İstanbul (UTC+3)",
    "Fiş, rapor ve gün sonu saatleri doğru olsun.",
    Oneri.Onerilen)
{
    public const string Hedef = "Turkey Standard Time";

    // TimeZoneInfo yerel dilimi süreçte önbelleğe alır; değişiklikten sonra güncel dilim
    // okunsun diye önbellek temizlenir.
    private static TimeZoneInfo Simdiki()
    {
        TimeZoneInfo.ClearCachedData();
        return TimeZoneInfo.Local;
    }

    public override MaddeDurumu Oku()
    {
        var tz = Simdiki();
        return new MaddeDurumu(tz.Id == Hedef, tz.DisplayName, "(UTC+03:00) İstanbul");
    }

    public override string Uygula()
    {
        var onceki = Simdiki().Id;
        Ayarla(Hedef);
        return onceki;
    }

    public override void GeriAl(string eskiDeger) => Ayarla(eskiDeger);

    private void Ayarla(string id)
    {
        TimeZoneInfo.FindSystemTimeZoneById(id);
        var r = sistem.Calistir(SistemYardimcilari.Sistem32("tzutil.exe"), $"/s \"{id}\"");
        if (!r.Basarili)
            throw new InvalidOperationException(r.Cikti);
    }
}
