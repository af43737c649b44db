using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>Kayıttaki bir değer (HKLM\...\Path gibi bir maddenin hedefi).</summary>
public sealed record KayitDegeri(string Anahtar, string Ad, object Hedef,
    RegistryValueKind Tur = RegistryValueKind.DWord);
