// Stand-in (yalnız testler için): Windows ana bilgisayarının yerine geçen düz bir ISistem.
// Kayıt defteri bellekte durur; çalıştırılması istenen komutlar kaydedilir ve testin verdiği
// işlevle yanıtlanır (varsayılan: çıkış kodu 0, çıktı yok). Gerçek Windows'a hiçbir şey yapmaz.
using System.Text;
using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core;

public sealed class SahteSistem : ISistem
{
    private readonly Dictionary<(string, string), (object Deger, RegistryValueKind Tur)> degerler =
        new(new AnahtarKarsilastirici());

    /// <summary>Çalıştırılması istenen komutlar: (dosya, argümanlar).</summary>
    public List<(string Dosya, string Argumanlar)> Komutlar { get; } = [];

    /// <summary>Komutların yanıtı; test ayarlar.</summary>
    public Func<string, string, KomutSonucu> Yanit { get; set; } = (_, _) => new KomutSonucu(0, "");

    public object? KayitOku(string anahtar, string ad) =>
        degerler.TryGetValue((anahtar, ad), out var d) ? d.Deger : null;

    public RegistryValueKind? KayitTuru(string anahtar, string ad) =>
        degerler.TryGetValue((anahtar, ad), out var d) ? d.Tur : null;

    public void KayitYaz(string anahtar, string ad, object deger, RegistryValueKind tur) =>
        degerler[(anahtar, ad)] = (deger, tur);

    public void KayitSil(string anahtar, string ad) => degerler.Remove((anahtar, ad));

    public bool AnahtarVar(string anahtar) =>
        degerler.Keys.Any(k => string.Equals(k.Item1, anahtar, StringComparison.OrdinalIgnoreCase));

    public KomutSonucu Calistir(string dosya, string argumanlar, Encoding? cikti = null, int zamanAsimiSn = 120)
    {
        Komutlar.Add((dosya, argumanlar));
        return Yanit(dosya, argumanlar);
    }

    // Windows kayıt defteri gibi: anahtar ve değer adlarında büyük/küçük harf ayrılmaz.
    private sealed class AnahtarKarsilastirici : IEqualityComparer<(string, string)>
    {
        public bool Equals((string, string) x, (string, string) y) =>
            StringComparer.OrdinalIgnoreCase.Equals(x.Item1, y.Item1) &&
            StringComparer.OrdinalIgnoreCase.Equals(x.Item2, y.Item2);

        public int GetHashCode((string, string) k) => HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(k.Item1), StringComparer.OrdinalIgnoreCase.GetHashCode(k.Item2));
    }
}
