/*
 * Loads the catalogue, shows it grouped by section, and lets the user apply selected items, undo a
 * backup or save a status report. On load a background task prepares the data folder, reads system
 * info, builds the catalogue, reads each applicable item and saves a measurement. The UI then
 * builds one row per read item and groups the rows by section. Every button action goes through
 * Calis, which sets the busy flag, disables the buttons, and logs and shows any exception. After
 * apply or undo, Yenile re-reads all items so the rows and section summaries show the new state.
 */
using System.Windows;
using Selrera.KasaHazirlama.Core;
using Selrera.KasaHazirlama.Core.Maddeler;

namespace Selrera.KasaHazirlama;

/// <summary>
/// Ana pencere: açılışta kataloğu okur ve ölçer, maddeleri bölüm bölüm gösterir; seçilenleri uygular,
/// bir yedeği geri alır, durum raporu kaydeder. Uzun işler arayüzü kilitlemesin diye arka planda yürür.
/// </summary>
public partial class MainWindow : Window
{
    private SistemBilgisi? bilgi;
    private List<IMadde> katalog = [];
    private List<OkunanMadde> okunanlar = [];
    private List<MaddeSatiri> satirlar = [];       // okunanlar ile aynı sırada
    /// <summary>
    /// A section gets a group only if it has at least one row, so every row's section has an entry
    /// here; the row callback's indexer relies on this.
    /// </summary>
    private readonly Dictionary<Bolum, BolumGrubu> gruplar = [];
    private Olcum? olcum;
    private bool mesgul;

    public MainWindow() => InitializeComponent();

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        await Calis("Bilgisayar okunuyor, ölçülüyor…", async () =>
        {
            (bilgi, katalog, okunanlar, olcum) = await Task.Run(() =>
            {
                VeriKlasoru.Hazirla();
                var b = SistemBilgisi.Oku();
                var sistem = new GercekSistem();
                var k = Katalog.Olustur(sistem, b, new UygulamaListesi(sistem));
                // Only items that pass Gecerli on this machine are read and shown, yet the full
                // catalogue is kept for undo.
                var o = k.Where(m => App.Guvenli(() => m.Gecerli(b))).Select(OkunanMadde.Oku).ToList();
                var olc = Olcum.Al("pencere: açılış");
                olc.Kaydet();
                return (b, k, o, olc);
            });

            BilgisayarMetni.Text = $"{bilgi.BilgisayarAdi} · {bilgi.WindowsMetni}";
            // Bytes are divided by 1024 three times and shown with at most one decimal:
            // 17179869184 gives 16 and 8053063680 gives 7.5.
            DonanimMetni.Text = $"{bilgi.Islemci} · {bilgi.BellekBayt / 1024.0 / 1024 / 1024:0.#} GB RAM";
            OlcumMetni.Text = olcum.Ozet;

            // When a row changes, its section summary and the buttons are refreshed, so the apply
            // button follows the selection.
            satirlar = okunanlar.Select(o => new MaddeSatiri(o, () =>
            {
                gruplar[o.Madde.Bolum].OzetiYenile();
                DugmeleriYenile();
            })).ToList();
            foreach (var bolum in Enum.GetValues<Bolum>())
            {
                var grup = new BolumGrubu(bolum, satirlar.Where(s => s.Madde.Bolum == bolum));
                if (grup.Maddeler.Count == 0) continue;
                // Sections open at start only when a row can be selected or could not be read.
                grup.Acik = grup.Maddeler.Any(s => s.Secilebilir || s.Okunamadi);
                gruplar[bolum] = grup;
            }
            GrupListesi.ItemsSource = gruplar.Values.ToList();
        });
    }

    private void Onerilen_Click(object sender, RoutedEventArgs e)
    {
        // Ticks only selectable recommended rows and never unticks anything.
        foreach (var s in satirlar.Where(s => s.Madde.Oneri == Oneri.Onerilen && s.Secilebilir))
            s.Secili = true;
    }

    private async void Uygula_Click(object sender, RoutedEventArgs e)
    {
        var secilenler = satirlar.Where(s => s.Secili).Select(s => s.Madde).ToList();
        // Nothing happens if loading did not finish, nothing is selected, or the user does not
        // answer Yes.
        if (bilgi is null || secilenler.Count == 0 ||
            MessageBox.Show(this, $"{secilenler.Count} madde uygulanacak. Önce sistem geri yükleme noktası ve her " +
                                  "eski değerin yedeği alınır.\n\nDevam edilsin mi?", "Uygula",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            return;

        await Calis("Seçilen ayarlar uygulanıyor…", async () =>
        {
            // The Progress is created on the UI thread, so its lines are appended there even when
            // reported from the background task.
            var ilerleme = new Progress<string>(IlerlemeYaz);
            var (sonuclar, _) = await Task.Run(() => new Uygulayici(bilgi).Uygula(secilenler, ilerleme, true));
            // The rows are re-read before the report is built, so the report holds the state after
            // applying.
            await Yenile();
            var rapor = await Task.Run(() => Rapor.Kaydet(Rapor.Olustur(bilgi, okunanlar,
                Olcum.Al("pencere: uygulama sonrası"), sonuclar, "Seçilen ayarlar uygulandı"), "uygulama"));

            var mesaj = $"{sonuclar.Count(s => s.Basarili)} madde uygulandı, {sonuclar.Count(s => !s.Basarili)} madde " +
                        $"uygulanamadı.\n\nRapor: {rapor}";
            // The restart notice appears only if an item that needs a restart was applied
            // successfully.
            if (sonuclar.Any(s => s.Basarili && s.Madde.YenidenBaslatmaGerekir))
                mesaj += "\n\nBazı ayarlar bilgisayar yeniden başlatılınca ya da oturum kapatılıp açılınca etkili olur.";
            MessageBox.Show(this, mesaj, "Uygulandı", MessageBoxButton.OK, MessageBoxImage.Information);
        });
    }

    private async void GeriAl_Click(object sender, RoutedEventArgs e)
    {
        var pencere = new GeriAlPenceresi(YedekDeposu.Listele()) { Owner = this };
        if (pencere.ShowDialog() != true || pencere.SecilenYol is not { } yol)
            return;

        await Calis("Yedek geri alınıyor…", async () =>
        {
            var ilerleme = new Progress<string>(IlerlemeYaz);
            // The whole catalogue is passed, including items hidden because Gecerli failed.
            var sonuc = await Task.Run(() => Uygulayici.GeriAl(yol, katalog, ilerleme));
            await Yenile();
            MessageBox.Show(this, string.Join("\n", sonuc), "Geri alındı", MessageBoxButton.OK, MessageBoxImage.Information);
        });
    }

    private async void Rapor_Click(object sender, RoutedEventArgs e)
    {
        if (bilgi is null) return;
        await Calis("Durum raporu kaydediliyor…", async () =>
        {
            // The status report reuses the measurement taken at load rather than taking a new one.
            var yol = await Task.Run(() => Rapor.Kaydet(Rapor.Olustur(bilgi, okunanlar, olcum), "durum"));
            MessageBox.Show(this, "Rapor kaydedildi:\n" + yol, "Durum raporu", MessageBoxButton.OK, MessageBoxImage.Information);
        });
    }

    /// <summary>Her maddeyi yeniden okur ve satırlara, bölüm özetlerine yansıtır.</summary>
    private async Task Yenile()
    {
        var maddeler = okunanlar.Select(o => o.Madde).ToList();
        // Select keeps order and count, so okunanlar stays index-aligned with satirlar for the
        // loop below.
        okunanlar = await Task.Run(() => maddeler.Select(OkunanMadde.Oku).ToList());
        for (var i = 0; i < satirlar.Count; i++)
            satirlar[i].Yenile(okunanlar[i]);
        foreach (var grup in gruplar.Values)
            grup.OzetiYenile();
    }

    /// <summary>Uzun işi meşgul yazısıyla yürütür; hata olursa günlüğe yazar ve gösterir.</summary>
    private async Task Calis(string metin, Func<Task> yapilacak)
    {
        mesgul = true;
        MesgulMetni.Text = metin;
        DugmeleriYenile();
        try
        {
            // The busy text is cleared only on success; after an error the error text stays
            // visible.
            await yapilacak();
            MesgulMetni.Text = "";
        }
        catch (Exception hata)
        {
            Gunluk.Yaz("PENCERE HATASI " + hata);
            MesgulMetni.Text = "Hata: " + hata.Message;
            MessageBox.Show(this, hata.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            mesgul = false;
            DugmeleriYenile();
        }
    }

    private void DugmeleriYenile()
    {
        // bilgi is assigned only after the load task returns, so if loading fails every button
        // stays disabled.
        var hazir = !mesgul && bilgi is not null;
        OnerilenDugmesi.IsEnabled = hazir;
        UygulaDugmesi.IsEnabled = hazir && satirlar.Any(s => s.Secili);
        GeriAlDugmesi.IsEnabled = hazir;
        RaporDugmesi.IsEnabled = hazir;
    }

    private void IlerlemeYaz(string satir)
    {
        IlerlemeKutusu.AppendText(satir + Environment.NewLine);
        IlerlemeKutusu.ScrollToEnd();
    }
}
