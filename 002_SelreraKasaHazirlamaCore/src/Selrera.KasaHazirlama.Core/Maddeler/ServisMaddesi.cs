using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>Bir servisin başlangıç türü — registry'deki <c>Services\{ad}\Start/DelayedAutostart</c> değeri.</summary>
public enum ServisBaslangici
{
    /// <summary>2 — normal otomatik başlar.</summary>
    Otomatik,

    /// <summary>2 + DelayedAutostart — otomatik, ancak açılıştan sonra (gecikmeli) başlar.</summary>
    OtomatikGecikmeli,

    /// <summary>3 — manuel; yalnızca bir uygulama ya da senaryo çağırınca başlar.</summary>
    Elle,

    /// <summary>4 — devre dışı; elle de başlatılamaz.</summary>
    DevreDisi,
}

/// <summary>
/// Bir Windows servisinin yalnızca başlangıç türünü <c>sc config</c> ile ayarlayan madde. Mevcut
/// durumu <c>Services\{ad}\Start</c> değerinden okur; geri alırken eski başlangıç türünü geri koyar.
/// </summary>
public sealed class ServisMaddesi : MaddeTabani
{
    private readonly ISistem _sistem;

    public ServisMaddesi(
        ISistem sistem,
        string kimlik,
        string servis,
        Bolum bolum,
        string baslik,
        string aciklama,
        Oneri oneri,
        ServisBaslangici hedef)
        : base(kimlik, bolum, baslik, aciklama, oneri)
    {
        _sistem = sistem;
        Servis = servis;
        Hedef = hedef;
    }

    public string Servis { get; }

    public ServisBaslangici Hedef { get; }

    private string Anahtar => $@"HKLM\SYSTEM\CurrentControlSet\Services\{Servis}";

    public override bool Gecerli(SistemBilgisi s) => base.Gecerli(s) && _sistem.KayitOku(Anahtar, "Start") is not null;

    /// <summary>
    /// Servisin mevcut başlangıç türü; <c>Start</c> değeri okunamazsa (servis yoksa) <see langword="null"/>.
    /// </summary>
    public ServisBaslangici? Mevcut()
    {
        var start = _sistem.KayitOku(Anahtar, "Start");
        if (start is not int startInt)
        {
            return null;
        }

        var gecikmeli = _sistem.KayitOku(Anahtar, "DelayedAutostart") is int gki && gki == 1;

        return startInt switch
        {
            0 or 1 or 2 => gecikmeli ? ServisBaslangici.OtomatikGecikmeli : ServisBaslangici.Otomatik,
            3 => ServisBaslangici.Elle,
            _ => ServisBaslangici.DevreDisi,
        };
    }

    public static string Metin(ServisBaslangici? b) => b switch
    {
        ServisBaslangici.Otomatik => "Otomatik",
        ServisBaslangici.OtomatikGecikmeli => "Otomatik (gecikmeli)",
        ServisBaslangici.Elle => "Elle",
        ServisBaslangici.DevreDisi => "Devre dışı",
        _ => "Yok",
    };

    public override MaddeDurumu Oku()
    {
        var mevcut = Mevcut();
        var tam = Hedef switch
        {
            ServisBaslangici.Otomatik => mevcut is ServisBaslangici.Otomatik or ServisBaslangici.OtomatikGecikmeli,
            ServisBaslangici.Elle => mevcut is ServisBaslangici.Elle or ServisBaslangici.DevreDisi,
            _ => mevcut == Hedef,
        };
        return new MaddeDurumu(tam, Metin(mevcut), Metin(Hedef));
    }

    public override string Uygula()
    {
        var eski = Mevcut() ?? throw new InvalidOperationException($"{Servis} servisi bulunamadı");
        Ayarla(Hedef);

        // Devre dışı bırakılıyorsa servis hemen durdurulur; yalnızca başlangıç türünü değiştirmek
        // onu bir sonraki önyüklemeye kadar çalışır bırakırdı.
        if (Hedef == ServisBaslangici.DevreDisi)
        {
            _sistem.Calistir(SistemYardimcilari.Sistem32("sc.exe"), $"stop \"{Servis}\"");
        }

        if (Hedef is ServisBaslangici.Otomatik or ServisBaslangici.OtomatikGecikmeli)
        {
            _sistem.Calistir(SistemYardimcilari.Sistem32("sc.exe"), $"start \"{Servis}\"");
        }

        return eski.ToString();
    }

    public override void GeriAl(string? eskiDeger)
    {
        var eski = Enum.Parse<ServisBaslangici>(eskiDeger!);
        Ayarla(eski);
        if (eski is ServisBaslangici.Otomatik or ServisBaslangici.OtomatikGecikmeli)
        {
            _sistem.Calistir(SistemYardimcilari.Sistem32("sc.exe"), $"start \"{Servis}\"");
        }
    }

    private void Ayarla(ServisBaslangici b)
    {
        var start = b switch
        {
            ServisBaslangici.Otomatik => "auto",
            ServisBaslangici.OtomatikGecikmeli => "delayed-auto",
            ServisBaslangici.Elle => "demand",
            _ => "disabled",
        };
        var sonuc = _sistem.Calistir(SistemYardimcilari.Sistem32("sc.exe"), $"config \"{Servis}\" start= {start}");
        if (!sonuc.Basarili)
        {
            throw new InvalidOperationException(
                $"{Servis}: başlangıç türü değiştirilemedi (sc {sonuc.Kod}) {sonuc.Cikti}");
        }
    }
}
