/*
 * Sets a group of registry values to fixed targets through ISistem, and can undo the change. Oku
 * reports whether every value already matches its target. Uygula saves each current value into a
 * list of backups, writes the targets, and returns that list as JSON. GeriAl takes that same JSON
 * back and restores or deletes each saved value, so the backup record's shape is the contract
 * between the two calls.
 */
using Selrera.KasaHazirlama.Core;
using Microsoft.Win32;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Bir ya da daha çok kayıt defteri değerini hedefe ayarlayan madde. Uygularken eski değerleri
/// yedekler, geri alırken bunları geri yazar ya da önceden olmayan değerleri siler.
/// </summary>
public sealed class KayitDefteriMaddesi : MaddeTabani
{
    private readonly ISistem _sistem;
    private readonly string _simdiMetni;
    private readonly string _hedefMetni;

    /// <param name="simdiMetni">Değer henüz tam olarak hedefe uymuyorken gösterilen "Şu an" metni.</param>
    /// <param name="hedefMetni">Hedef metni; değerler hedefe uyduğunda "Şu an" metni olarak da gösterilir.</param>
    public KayitDefteriMaddesi(
        ISistem sistem,
        string kimlik,
        Bolum bolum,
        string baslik,
        string aciklama,
        Oneri oneri,
        string simdiMetni,
        string hedefMetni,
        params KayitDegeri[] degerler)
        : base(kimlik, bolum, baslik, aciklama, oneri)
    {
        _sistem = sistem;
        _simdiMetni = simdiMetni;
        _hedefMetni = hedefMetni;
        Degerler = degerler;
    }

    public IReadOnlyList<KayitDegeri> Degerler { get; }

    public override MaddeDurumu Oku()
    {
        // Esit treats a missing value as unequal, so any absent value makes the item incomplete.
        // An empty Degerler list counts as complete, because All returns true for no elements.
        var tam = Degerler.All(d => Esit(_sistem.KayitOku(d.Anahtar, d.Ad), d.Hedef));
        return new MaddeDurumu(tam, tam ? _hedefMetni : _simdiMetni, _hedefMetni);
    }

    public override string Uygula()
    {
        // ToList forces every read to happen before the writes below. A lazy Select would only run
        // at Serialize time, after the writes, and would back up the new values instead of the old
        // ones.
        var eskiler = Degerler
            .Select(d => Yedekle(_sistem.KayitOku(d.Anahtar, d.Ad), d))
            .ToList();
        foreach (var d in Degerler)
        {
            _sistem.KayitYaz(d.Anahtar, d.Ad, d.Hedef, d.Tur);
        }

        return JsonSerializer.Serialize(eskiler);
    }

    public override void GeriAl(string? eskiDeger)
    {
        var eskiler = JsonSerializer.Deserialize<List<EskiDeger>>(eskiDeger!) ?? [];
        foreach (var e in eskiler)
        {
            // Backup entries for a key/name pair that is not in Degerler are ignored.
            if (!Degerler.Any(d => d.Anahtar == e.Anahtar && d.Ad == e.Ad))
            {
                continue;
            }

            // Values that did not exist before Uygula are deleted, not written back.
            if (!e.Vardi || e.Tur is null || e.Deger is null)
            {
                _sistem.KayitSil(e.Anahtar, e.Ad);
                continue;
            }

            var tur = Enum.Parse<RegistryValueKind>(e.Tur);
            // This reverses the conversion done in Yedekle. For example, a backup with Tur "DWord"
            // and Deger "5" is written back as int 5.
            object deger = tur switch
            {
                RegistryValueKind.DWord => int.Parse(e.Deger),
                RegistryValueKind.QWord => long.Parse(e.Deger),
                RegistryValueKind.Binary => Convert.FromBase64String(e.Deger),
                RegistryValueKind.MultiString => JsonSerializer.Deserialize<string[]>(e.Deger) ?? [],
                _ => e.Deger, // String/ExpandString
            };
            _sistem.KayitYaz(e.Anahtar, e.Ad, deger, tur);
        }
    }

    private EskiDeger Yedekle(object? mevcut, KayitDegeri d) => mevcut switch
    {
        null => new EskiDeger(d.Anahtar, d.Ad, false, null, null),
        int i => new EskiDeger(d.Anahtar, d.Ad, true, nameof(RegistryValueKind.DWord), i.ToString()),
        long l => new EskiDeger(d.Anahtar, d.Ad, true, nameof(RegistryValueKind.QWord), l.ToString()),
        byte[] b => new EskiDeger(d.Anahtar, d.Ad, true, nameof(RegistryValueKind.Binary), Convert.ToBase64String(b)),
        string[] s => new EskiDeger(d.Anahtar, d.Ad, true, nameof(RegistryValueKind.MultiString), JsonSerializer.Serialize(s)),
        // Metin String ya da ExpandString olabilir; tür kayıttan okunur.
        _ => new EskiDeger(d.Anahtar, d.Ad, true,
            (_sistem.KayitTuru(d.Anahtar, d.Ad) ?? RegistryValueKind.String).ToString(), mevcut.ToString())
    };

    /// <summary>
    /// Tolerates a text value against a number target: "1" against 1 is equal, and so is "01". Any
    /// other pair falls back to an ordinal comparison of the two ToString results.
    /// </summary>
    internal static bool Esit(object? mevcut, object? hedef) => (mevcut, hedef) switch
    {
        (null, _) => false,
        (int a, int b) => a == b,
        (string a, int b) => int.TryParse(a, out var s) && s == b,
        (int a, string b) => a.ToString() == b,
        (byte[] a, byte[] b) => a.AsSpan().SequenceEqual(b),
        _ => string.Equals(mevcut.ToString(), hedef.ToString(), StringComparison.Ordinal),
    };

    /// <summary>
    /// Vardi false marks a value that was absent when the backup was taken.
    /// </summary>
    private sealed record EskiDeger(string Anahtar, string Ad, bool Vardi, string? Tur, string? Deger);
}
