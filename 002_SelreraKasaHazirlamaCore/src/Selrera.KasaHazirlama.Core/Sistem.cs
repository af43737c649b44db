/*
 * Wraps every registry access and external process launch behind ISistem. The registry members
 * parse a text path such as "HKLM\SOFTWARE\X" with Ayir, open a fresh 64-bit base key, and dispose
 * both that key and the subkey in each call, so no handle outlives a call. Calistir runs a console
 * program hidden, decodes its output with the OEM code page, and returns a KomutSonucu. The static
 * constructor registers the code-page provider so that this decoding works.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core;

/// <summary>Gerçek dünya — tüm sistem erişimi tek yerden geçer</summary>
public sealed class GercekSistem : ISistem
{
    static GercekSistem()
    {
        // OEM kod sayfaları (ör. 857) .NET'te ancak bu sağlayıcıyla kullanılabilir.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Splits at the first backslash, so "HKCU\Software\A" gives HKCU and "Software\A". A path with
    /// no backslash yields an empty subpath. The Registry64 view lets a 32-bit process see the same
    /// keys as 64-bit tools.
    /// </summary>
    private static (RegistryKey kok, string yol) Ayir(string anahtar)
    {
        var i = anahtar.IndexOf('\\');
        var kokAdi = i < 0 ? anahtar : anahtar[..i];
        var yol = i < 0 ? "" : anahtar[(i + 1)..];
        var kok = kokAdi.ToUpperInvariant() switch
        {
            "HKLM" => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
            "HKCU" => RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
            _ => throw new ArgumentException("Bilinmeyen kök: " + kokAdi)
        };
        return (kok, yol);
    }

    public object? KayitOku(string anahtar, string ad)
    {
        var (kok, yol) = Ayir(anahtar);
        using (kok)
        using (var k = kok.OpenSubKey(yol))
            return k?.GetValue(ad, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
    }

    public RegistryValueKind? KayitTuru(string anahtar, string ad)
    {
        var (kok, yol) = Ayir(anahtar);
        using (kok)
        using (var k = kok.OpenSubKey(yol))
            return k?.GetValue(ad) is null ? null : k.GetValueKind(ad);
    }

    public void KayitYaz(string anahtar, string ad, object deger, RegistryValueKind tur)
    {
        var (kok, yol) = Ayir(anahtar);
        using (kok)
        using (var k = kok.CreateSubKey(yol, true)!)
            k.SetValue(ad, deger, tur);
    }

    public void KayitSil(string anahtar, string ad)
    {
        var (kok, yol) = Ayir(anahtar);
        using (kok)
        using (var k = kok.OpenSubKey(yol, true))
            k?.DeleteValue(ad, throwOnMissingValue: false);
    }

    public bool AnahtarVar(string anahtar)
    {
        var (kok, yol) = Ayir(anahtar);
        using (kok)
        using (var k = kok.OpenSubKey(yol))
            return k is not null;
    }

    public KomutSonucu Calistir(string dosya, string argumanlar,
        Encoding? cikti = null, int zamanAsimiSn = 120)
    {
        cikti ??= Encoding.GetEncoding(
            System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

        using var surec = Process.Start(new ProcessStartInfo(dosya, argumanlar)
        {
            UseShellExecute        = false,
            CreateNoWindow         = true,
            RedirectStandardOutput = true,
            RedirectStandardError  = true,
            StandardOutputEncoding = cikti,
            StandardErrorEncoding  = cikti,
            WorkingDirectory       = Environment.SystemDirectory
        }) ?? throw new InvalidOperationException(dosya + " başlatılamadı");

        var oku = surec.StandardOutput.ReadToEndAsync();
        var hat = surec.StandardError.ReadToEndAsync();
        // Both streams are drained asynchronously before waiting, so a child that fills a pipe
        // cannot block the wait. The timeout is in milliseconds, so the default of 120 s becomes
        // 120000.
        if (!surec.WaitForExit(zamanAsimiSn * 1000))
        {
            // Kill(true) also ends child processes. The exception is ignored because the process
            // may exit on its own between the timeout and the kill.
            try { surec.Kill(true); } catch (InvalidOperationException) { }
            return new KomutSonucu(-1, $"{Path.GetFileName(dosya)} {zamanAsimiSn} sn içinde bitmedi");
        }
        // Standard error is appended after standard output, not interleaved, and surrounding
        // whitespace is trimmed.
        return new KomutSonucu(surec.ExitCode, (oku.Result + hat.Result).Trim());
    }
}
