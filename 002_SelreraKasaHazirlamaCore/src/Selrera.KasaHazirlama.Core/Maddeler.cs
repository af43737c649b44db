namespace Selrera.KasaHazirlama.Core;

/// <summary>Bir maddenin şu anki durumu.</summary>
public sealed record MaddeDurumu(bool Uygun, string Simdi, string Hedef);

/// <summary>
/// Tüm maddelerin temel sınıfı. Her madde üç şeyi bilir:
///  - Oku: zaten hazır mıyım, şu an ne var
///  - Uygula: dokun
///  - GeriAl: eski değere dön
/// </summary>
public abstract class MaddeTabani(string kimlik, Bolum bolum, string baslik, string aciklama, Oneri oneri) : IMadde
{
    public string Kimlik { get; } = kimlik;
    public Bolum Bolum { get; } = bolum;
    public string Baslik { get; } = baslik;
    public string Aciklama { get; } = aciklama;
    public Oneri Oneri { get; } = oneri;

    /// <summary>Maddenin koşulu varsa; yoksa her zaman geçerli. Koşul sağlanmıyorsa atlanır.</summary>
    public Func<SistemBilgisi, bool>? Kosul { get; set; }

    /// <summary>Uygulanınca yeniden başlatma gerektirip gerektirmediği.</summary>
    public bool YenidenBaslatma { get; set; }

    public virtual bool YenidenBaslatmaGerekir => YenidenBaslatma;
    public virtual bool GeriAlinabilir => true;
    public virtual bool Gecerli(SistemBilgisi sistem) => Kosul?.Invoke(sistem) ?? true;

    public abstract MaddeDurumu Oku();
    public abstract string Uygula();
    public abstract void GeriAl(string eskiDeger);
}

/// <summary>Madde tanımlarına koşul ve yeniden başlatma işaretini zincirleme ekler.</summary>
public static class MaddeUzantilari
{
    public static T Kosullu<T>(this T madde, Func<SistemBilgisi, bool> kosul) where T : MaddeTabani
    {
        madde.Kosul = kosul;
        return madde;
    }

    /// <summary>Maddeyi yeniden başlatma gerektiren olarak işaretler.</summary>
    public static T YenidenBaslatmali<T>(this T madde) where T : MaddeTabani
    {
        madde.YenidenBaslatma = true;
        return madde;
    }
}
