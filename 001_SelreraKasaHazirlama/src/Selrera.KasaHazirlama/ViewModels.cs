/*
 * View-model types for the WPF screen. Bildiren supplies property-change notification to the other
 * classes. MaddeSatiri wraps one item reading and exposes its mark, colour, status text and tags.
 * Its selection takes effect only while the item can still be changed, and a callback from the
 * owner runs on each real selection change. BolumGrubu holds the rows of one group and builds a
 * summary from them on demand, but that summary is announced only when OzetiYenile is called.
 * GenislikCevirici turns an available width into a row width for bindings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Selrera.KasaHazirlama.Core;

namespace Selrera.KasaHazirlama;

/// <summary>Uygulama ekranının temel özelliği: bir değer değiştiğinde bildirim üretir.</summary>
public abstract class Bildiren : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void Bildir([CallerMemberName] string? ad = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ad));

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal. Callers
    /// can therefore run side effects only on real changes.
    /// </summary>
    protected bool Ata<T>(ref T alan, T deger, [CallerMemberName] string? ad = null)
    {
        if (EqualityComparer<T>.Default.Equals(alan, deger))
            return false;
        alan = deger;
        Bildir(ad);
        return true;
    }
}

/// <summary>Bir maddenin tek bir denetiminin ekrandaki yansıması.</summary>
public sealed class MaddeSatiri : Bildiren
{
    private OkunanMadde okunan;
    private bool secili;
    /// <summary>
    /// Supplied by the owner and run whenever the stored selection flag actually changes.
    /// </summary>
    private readonly Action degisti;

    public MaddeSatiri(OkunanMadde okunan, Action degisti)
    {
        this.okunan = okunan;
        this.degisti = degisti;
    }

    public IMadde Madde => okunan.Madde;
    public string Baslik => Madde.Baslik;
    public string Aciklama => Madde.Aciklama;
    public bool Uygun => okunan.Durum?.Uygun ?? false;
    public bool Okunamadi => okunan.Hata is not null;
    /// <summary>
    /// True only for items that were read successfully and are not yet suitable.
    /// </summary>
    public bool Secilebilir => !Uygun && !Okunamadi;

    public bool Secili
    {
        // The stored flag survives while the row is unselectable, and the getter only masks it. If
        // a later Yenile makes the row selectable again, the earlier choice reappears.
        get => secili && Secilebilir;
        set { if (Ata(ref secili, value)) degisti(); }
    }

    public string Isaret => Okunamadi ? "?" : Uygun ? "✔" : "⚠";

    public Brush IsaretRengi => Okunamadi ? Kirmizi : Uygun ? Yesil : Turuncu;

    /// <summary>
    /// Pattern order matters. A read error wins over any state, a suitable item shows only its
    /// current value, and any other state shows current → target. With neither an error nor a state
    /// the text is empty.
    /// </summary>
    public string DurumMetni => okunan switch
    {
        {Hata: {} hata} => "Okunamadı: " + hata,
        {Durum: {Uygun: true} durum} => durum.Simdi,
        {Durum: {} durum} => $"{durum.Simdi}  →  {durum.Hedef}",
        _ => "",
    };

    /// <summary>
    /// Null entries are filtered out, so a recommended, reversible item needing no restart shows
    /// only "Önerilen".
    /// </summary>
    public string Etiketler => string.Join("  ·  ", new[]
    {
        Madde.Oneri == Oneri.Onerilen ? "Önerilen" : "İsteğe bağlı",
        Madde.YenidenBaslatmaGerekir ? "Yeniden başlatma / oturum" : null,
        Madde.GeriAlinabilir ? null : "Geri alınamaz",
    }.Where(e => e is not null));

    public void Yenile(OkunanMadde yeni)
    {
        okunan = yeni;
        // These strings must match the property names exactly, or bindings to that property will
        // not refresh.
        foreach (var ad in new[] {"Uygun", "Okunamadi", "Secilebilir", "Secili",
                                  "Isaret", "IsaretRengi", "DurumMetni"})
            Bildir(ad);
    }

    private static readonly Brush Yesil = Dondur(new SolidColorBrush(Color.FromRgb(0x16, 0xA3, 0x4A)));
    private static readonly Brush Turuncu = Dondur(new SolidColorBrush(Color.FromRgb(0xD9, 0x77, 0x06)));
    private static readonly Brush Kirmizi = Dondur(new SolidColorBrush(Color.FromRgb(0xDC, 0x26, 0x26)));

    /// <summary>
    /// Freeze makes a brush immutable, so one instance can be shared by every row.
    /// </summary>
    private static Brush Dondur(Brush b)
    {
        // Dondurulan fırça değişmez ve tüm satırlarda ortak kullanılabilir.
        b.Freeze();
        return b;
    }
}

/// <summary>Tek bir grubun ekrandaki hali: maddeleri ve seçili/değiştirilebilir özeti.</summary>
public sealed class BolumGrubu : Bildiren
{
    private bool acik;

    public BolumGrubu(Bolum bolum, IEnumerable<MaddeSatiri> maddeler)
    {
        Bolum = bolum;
        Maddeler = new ObservableCollection<MaddeSatiri>(maddeler);
    }

    public Bolum Bolum { get; }
    public string Ad => BolumAdlari.Ad(Bolum);
    public string Aciklama => BolumAdlari.Aciklama(Bolum);
    public ObservableCollection<MaddeSatiri> Maddeler { get; }

    /// <summary>Grup ekranda açık mı?</summary>
    public bool Acik
    {
        get => acik;
        set => Ata(ref acik, value);
    }

    public string Ozet
    {
        get
        {
            // The counts are recomputed on every read. For example, 5 rows with 2 changeable, 1
            // selected and none unreadable give "⚠ 2 madde değişebilir  ·  1 seçili".
            int degistirilebilir = Maddeler.Count(m => m.Secilebilir);
            int secili = Maddeler.Count(m => m.Secili);
            int okunamayan = Maddeler.Count(m => m.Okunamadi);
            // "All suitable" is reported only when nothing is changeable and nothing failed to
            // read.
            if (degistirilebilir == 0 && okunamayan == 0)
                return $"✔ {Maddeler.Count} madde uygun";

            var p = new List<string>();
            if (degistirilebilir > 0)
                p.Add($"⚠ {degistirilebilir} madde değişebilir");
            if (secili > 0)
                p.Add($"{secili} seçili");
            if (okunamayan > 0)
                p.Add($"{okunamayan} okunamadı");
            return string.Join("  ·  ", p);
        }
    }

    /// <summary>
    /// Ozet does not notify by itself when rows change, so callers must call this after a selection
    /// or reading changes.
    /// </summary>
    public void OzetiYenile() => Bildir(nameof(Ozet));
}

/// <summary>Ekran genişliğinden gövdenin satır genişliğini çıkarır (yatay kaydırma oluşmasın diye).</summary>
public sealed class GenislikCevirici : IValueConverter
{
    public static readonly GenislikCevirici Ornek = new();

    /// <summary>
    /// A width of 800 gives 690, while 250 would give 140 and is raised to the 200 minimum. A
    /// non-double value falls back to 600.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is double genislik ? Math.Max(200, genislik - 110) : 600.0;

    /// <summary>
    /// Only one-way conversion is supported.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
