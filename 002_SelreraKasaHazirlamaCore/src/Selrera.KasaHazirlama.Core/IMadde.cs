namespace Selrera.KasaHazirlama.Core;

public enum Bolum
{
    Guc,
    WindowsUpdate,
    BildirimReklam,
    HazirUygulamalar,
    AcilisProgramlari,
    Gorunum,
    ArkaPlan,
    Servisler,
    Kasa,
}

public enum Oneri
{
    Onerilen,
    IstegeBagli,
}

/// <summary>
/// Bölüm/arayüz katmanının kullandığı madde arayüzü.
/// </summary>
public interface IMadde
{
    string Kimlik { get; }

    Bolum Bolum { get; }

    string Baslik { get; }

    string Aciklama { get; }

    Oneri Oneri { get; }

    bool YenidenBaslatmaGerekir { get; }

    bool GeriAlinabilir { get; }

    bool Gecerli(SistemBilgisi sistem);

    MaddeDurumu Oku();

    /// <returns>Geri alırken kullanılacak eski değer.</returns>
    string? Uygula();

    /// <param name="eskiDeger"><see cref="Uygula"/>'nin döndürdüğü değer.</param>
    void GeriAl(string? eskiDeger);
}
