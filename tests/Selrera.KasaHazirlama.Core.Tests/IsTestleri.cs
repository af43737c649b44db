using Microsoft.Win32;
using Selrera.KasaHazirlama.Core.Maddeler;
using Xunit;
using static Selrera.KasaHazirlama.Core.Tests.Ortak;

namespace Selrera.KasaHazirlama.Core.Tests;

/// <summary>Programın üç işi, App'in kütüphaneyi birleştirdiği gibi: denetle, önerileni uygula, geri al.</summary>
public class IsTestleri
{
    private const string Servisler = @"HKLM\SYSTEM\CurrentControlSet\Services\";
    private const string Masaustu = @"HKCU\Control Panel\Desktop";
    private const string Saydamlik = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

    private static (SahteSistem, List<IMadde>, List<OkunanMadde>) Denetle()
    {
        var s = new SahteSistem { Yanit = Yanitla };
        s.KayitYaz(Servisler + "DiagTrack", "Start", 2, RegistryValueKind.DWord);
        s.KayitYaz(Masaustu, "ScreenSaveActive", "1", RegistryValueKind.String);
        var katalog = Katalog.Olustur(s, Win11Pro, new UygulamaListesi(s), false);
        var maddeler = katalog.Where(m => Guvenli(() => m.Gecerli(Win11Pro))).ToList();
        return (s, katalog, maddeler.Select(OkunanMadde.Oku).ToList());
    }

    [Fact]
    public void Denetim_GecerliMaddeleriOkurVeRaporaYazar()
    {
        var (_, _, okunanlar) = Denetle();

        var metin = File.ReadAllText(Rapor.Kaydet(Rapor.Olustur(Win11Pro, okunanlar), "denetim"));

        Assert.Contains("Windows    : Windows 11 Pro 24H2 (yapı 26100)", metin);
        Assert.Contains("⚠ Ekran koruyucu kapalı: Açık → Kapalı", metin);
        Assert.Contains("⚠ Bağlı Kullanıcı Deneyimleri ve Telemetri: Otomatik → Devre dışı", metin);
        Assert.Contains("⚠ Oyunlar: Kurulu: king.com.CandyCrushSaga → Kaldırılmış", metin);
        Assert.Contains("✔ Filmler ve TV: Kurulu değil", metin);
        Assert.DoesNotContain("Xbox Live Oyun Kaydetme", metin);       // servis bu bilgisayarda yok
        Assert.DoesNotContain("Haberler ve İlgi Alanları", metin);     // yalnız Windows 10
        Assert.Contains(okunanlar, o => o.Madde.Oneri == Oneri.Onerilen && o.Durum is { Uygun: false });
    }

    [Fact]
    public void OnerilenUygulama_YedekYazarVeMaddeleriHedefeGetirir()
    {
        var (s, _, okunanlar) = Denetle();
        var onerilenler = okunanlar.Where(o => o.Madde.Oneri == Oneri.Onerilen && o.Durum is { Uygun: false })
                                   .Select(o => o.Madde).ToList();

        var (sonuclar, yedekYolu) = new Uygulayici(Win11Pro).Uygula(onerilenler, null, false);

        var yedek = YedekDeposu.Oku(yedekYolu!);
        Assert.Equal(sonuclar.Where(r => r.Basarili).Select(r => r.Madde.Kimlik), yedek.Kayitlar.Select(k => k.Kimlik));
        Assert.Contains(yedek.Kayitlar, k => k.Kimlik == "servis.DiagTrack" && k.EskiDeger == "Otomatik");
        Assert.All(onerilenler.OfType<KayitDefteriMaddesi>(), m => Assert.True(m.Oku().Uygun, m.Kimlik));
        Assert.Contains(s.Komutlar, k => k.Argumanlar == "config \"DiagTrack\" start= disabled");
        Assert.Contains(s.Komutlar, k => PowerShellKomutu(k.Argumanlar).Contains("Remove-AppxPackage"));
        Assert.Null(yedek.GeriAlindi);
    }

    [Fact]
    public void GeriAlma_EskiDegerleriKoyarOlmayanlariSilerAtlananlariYazar()
    {
        var s = new SahteSistem { Yanit = Yanitla };
        s.KayitYaz(Masaustu, "ScreenSaveActive", "1", RegistryValueKind.String);
        var katalog = Katalog.Olustur(s, Win11Pro, new UygulamaListesi(s), false);
        var secilen = new[] { "guc.ekran-koruyucu", "gorunum.saydamlik", "uyg.xbox" }
            .Select(k => katalog.Single(m => m.Kimlik == k)).ToList();
        var (_, yol) = new Uygulayici(Win11Pro).Uygula(secilen, null, false);
        var yedek = YedekDeposu.Oku(yol!);
        yedek.Kayitlar.Insert(0, new YedekKaydi("eski.madde", "Eski sürümün maddesi", "1", DateTime.Now));
        YedekDeposu.Kaydet(yedek, yol);

        var satirlar = Uygulayici.GeriAl(yol!, katalog);

        Assert.Equal("1", s.KayitOku(Masaustu, "ScreenSaveActive"));
        Assert.Null(s.KayitOku(Saydamlik, "EnableTransparency"));
        Assert.Equal(new[]
        {
            "– Xbox uygulamaları: geri alınamaz (Microsoft.XboxApp)",
            "✔ Saydamlık efektleri kapalı",
            "✔ Ekran koruyucu kapalı",
            "– Eski sürümün maddesi: bu bilgisayarda artık yok, atlandı",
        }, satirlar);
        Assert.NotNull(YedekDeposu.Oku(yol!).GeriAlindi);
        Assert.Equal(yol, YedekDeposu.Listele()[0].Yol);
    }
}
