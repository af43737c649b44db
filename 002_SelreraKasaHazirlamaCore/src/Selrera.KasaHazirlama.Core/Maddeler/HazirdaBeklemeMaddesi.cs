/*
 * Turns hibernation off with powercfg and reads its state from the HibernateEnabled registry
 * value. Uygula returns "acik" or "kapali" for the prior state. GeriAl turns hibernation back on
 * only for "acik", so any other string leaves it off.
 */
namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Bellek boyutu kadar diski (hiberfil.sys) boşaltır ve aynı mekanizmayı kullanan hızlı başlatmayı
/// da kapatır. Kapatma powercfg ile yapılır; durum kayıt defterinden okunur.
/// </summary>
public sealed class HazirdaBeklemeMaddesi(ISistem sistem) : MaddeTabani(
    kimlik: "guc.hazirda-bekletme",
    Bolum.Guc,
    baslik: "Hazırda bekletme kapalı",
    aciklama: "Bellek boyutu kadar diski (hiberfil.sys) boşaltır; hızlı başlatmayı da kapatır.",
    Oneri.Onerilen)
{
    private const string Anahtar = @"HKLM\SYSTEM\CurrentControlSet\Control\Power";

    /// <summary>
    /// A missing or non-integer value counts as on; only 0 means off.
    /// </summary>
    private bool Acik() => sistem.KayitOku(Anahtar, "HibernateEnabled") is not int i || i != 0;

    public override MaddeDurumu Oku() =>
        new(!Acik(), Acik() ? "Açık" : "Kapalı", "Kapalı");

    public override string Uygula()
    {
        // The state is read before the command runs, because afterwards the registry value
        // reflects the new state.
        var onceki = Acik();
        var r = sistem.Calistir(SistemYardimcilari.Sistem32("powercfg.exe"), "/hibernate off");
        if (!r.Basarili)
            throw new InvalidOperationException(r.Cikti);
        return onceki ? "acik" : "kapali";
    }

    public override void GeriAl(string eskiDeger)
    {
        if (eskiDeger == "acik")
        {
            var r = sistem.Calistir(SistemYardimcilari.Sistem32("powercfg.exe"), "/hibernate on");
            if (!r.Basarili)
                throw new InvalidOperationException(r.Cikti);
        }
    }
}
