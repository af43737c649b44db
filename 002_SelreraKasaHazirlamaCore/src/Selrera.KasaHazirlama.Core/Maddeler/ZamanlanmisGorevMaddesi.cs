using System.Runtime.InteropServices;
using System.Text.Json;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Windows'un zamanlanmış görevlerini kapatır. Görev Zamanlayıcı'ya doğrudan (Schedule.Service COM
/// nesnesi) ulaşır. Bu bilgisayarda olmayan görevler yok sayılır; geri alırken yalnız kapattıkları açılır.
/// </summary>
public sealed class ZamanlanmisGorevMaddesi(string kimlik, Bolum bolum, string baslik, string aciklama,
    Oneri oneri, params string[] gorevler) : MaddeTabani(kimlik, bolum, baslik, aciklama, oneri)
{
    private static dynamic Zamanlayici()
    {
        var tur = Type.GetTypeFromProgID("Schedule.Service")
                  ?? throw new InvalidOperationException("Görev Zamanlayıcı bulunamadı");
        dynamic z = Activator.CreateInstance(tur)!;
        z.Connect();
        return z;
    }

    /// <summary>Bu bilgisayarda bulunan görevler (yol, görev).</summary>
    private static List<(string Yol, dynamic Gorev)> Bul(IEnumerable<string> yollar)
    {
        var z = Zamanlayici();
        var bulunan = new List<(string, dynamic)>();
        foreach (var yol in yollar)
        {
            var i = yol.LastIndexOf('\\');
            try { bulunan.Add((yol, z.GetFolder(i <= 0 ? @"\" : yol[..i]).GetTask(yol[(i + 1)..]))); }
            catch (COMException) { /* görev bu Windows'ta yok */ }
        }
        return bulunan;
    }

    public override bool Gecerli(SistemBilgisi s) => base.Gecerli(s) && Bul(gorevler).Count > 0;

    public override MaddeDurumu Oku()
    {
        var bulunan = Bul(gorevler);
        var acik = bulunan.Count(g => (bool)g.Gorev.Enabled);
        return new MaddeDurumu(acik == 0, $"{bulunan.Count} görevin {acik} tanesi açık", "Hepsi kapalı");
    }

    /// <returns>Kapatılan görevlerin yolları (JSON).</returns>
    public override string Uygula()
    {
        var kapatilan = new List<string>();
        foreach (var (yol, gorev) in Bul(gorevler))
        {
            if (!(bool)gorev.Enabled) continue;
            try { gorev.Enabled = false; }
            catch
            {
                // Biri kapatılamazsa (ör. erişim reddedildi) önce kapatılanlar yeniden açılır: madde hata
                // verir ve yedeğe yazılmaz, kapalı kalan görev de kalmaz.
                foreach (var (_, g) in Bul(kapatilan)) g.Enabled = true;
                throw;
            }
            kapatilan.Add(yol);
        }
        return JsonSerializer.Serialize(kapatilan);
    }

    public override void GeriAl(string eskiDeger)
    {
        var kapatilan = JsonSerializer.Deserialize<List<string>>(eskiDeger) ?? [];
        foreach (var (_, gorev) in Bul(kapatilan.Where(gorevler.Contains)))
            gorev.Enabled = true;
    }
}
