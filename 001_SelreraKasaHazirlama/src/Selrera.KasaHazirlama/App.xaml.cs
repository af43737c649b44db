/*
 * Starts the WPF application either with its window or as a headless command-line run. OnStartup
 * normalizes the arguments. When /denetle or /onerilen is present, KomutSatiri returns a code that
 * Shutdown uses as the process exit code, and no window is created. KomutSatiri prepares the data
 * folder, builds the item catalog, reads every applicable item and takes and saves a measurement.
 * It then either saves an audit report, or applies the unsuitable recommended items, re-reads them
 * and saves an application report.
 */
using System.Windows;
using Selrera.KasaHazirlama.Core;
using Selrera.KasaHazirlama.Core.Maddeler;

namespace Selrera.KasaHazirlama;

public partial class App : Application
{
    /// <summary>/denetle: ekransız denetim. /onerilen: önerilen ayarları uygular. İkisi de raporu kaydedip
    /// kendiliğinden kapanır.</summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Each argument is trimmed, lowercased and has its dashes turned into slashes, so
        // "-DENETLE" matches "/denetle". The set also collapses duplicates.
        var argumanlar = e.Args.Select(a => a.Trim().ToLowerInvariant().Replace('-', '/')).ToHashSet();
        if (argumanlar.Contains("/denetle") || argumanlar.Contains("/onerilen"))
        {
            // If both switches are given, /onerilen wins and the items are applied.
            Shutdown(KomutSatiri(argumanlar.Contains("/onerilen")));
            return;
        }

        var pencere = new MainWindow();
        MainWindow = pencere;
        pencere.Show();
    }

    /// <summary>Ekransız denetim ve ayarı uygulama. Dönüş: 0 sorun yok, 1 uygun olmayan önerilen madde var,
    /// 2 bazı maddeler uygulanamadı, 3 hata.</summary>
    private static int KomutSatiri(bool uygula)
    {
        try
        {
            VeriKlasoru.Hazirla();
            var sistem = SistemBilgisi.Oku();
            var gercek = new GercekSistem();
            var katalog = Katalog.Olustur(gercek, sistem, new UygulamaListesi(gercek), false);

            // An item whose Gecerli check throws is treated as not applicable and dropped.
            var maddeler = katalog.Where(m => Guvenli(() => m.Gecerli(sistem)))
                                  .ToList();
            var okunanlar = maddeler.Select(OkunanMadde.Oku).ToList();

            Olcum oncesi = Olcum.Al(uygula ? "komut satırı: önce" : "komut satırı: denetle");
            oncesi.Kaydet();

            if (!uygula)
            {
                Rapor.Kaydet(Rapor.Olustur(sistem, okunanlar, oncesi), "denetim");
                // Items whose Durum is null, for example after a read failure, never count toward
                // exit code 1.
                return okunanlar.Any(o => o.Madde.Oneri == Oneri.Onerilen && o.Durum is {Uygun: false}) ? 1 : 0;
            }

            var onerilenler = okunanlar
                .Where(o => o.Madde.Oneri == Oneri.Onerilen && o.Durum is {Uygun: false})
                .Select(o => o.Madde).ToList();
            var (sonuclar, _) = new Uygulayici(sistem).Uygula(onerilenler);

            // Items are read again after applying, so the report shows the state after the changes
            // rather than the earlier reading.
            var uygulananlar = maddeler.Select(OkunanMadde.Oku).ToList();
            Rapor.Kaydet(Rapor.Olustur(sistem, uygulananlar, Olcum.Al("komut satırı: sonra"), sonuclar,
                "Önerilen ayarlar uygulandı"), "uygulama");
            // With nothing to apply the result list is empty, and All returns true, giving 0.
            return sonuclar.All(s => s.Basarili) ? 0 : 2;
        }
        catch (Exception hata)
        {
            Gunluk.Yaz("KOMUT SATIRI HATASI " + hata);
            return 3;
        }
    }

    /// <summary>
    /// Any exception thrown by the check is swallowed and reported as false.
    /// </summary>
    internal static bool Guvenli(Func<bool> f)
    {
        try
        {
            return f();
        }
        catch (Exception)
        {
            return false;
        }
    }
}
