/*
 * Shows a WPF dialog that lists backup files and returns the path of the one the user confirms.
 * Each row shows the backup time, item count, optional undo time, user and up to six item titles.
 * Picking a row enables the button, and a double-click does the same as the button. After a Yes
 * confirmation the path goes into SecilenYol and DialogResult becomes true, which ends a
 * ShowDialog call.
 */
using System.Windows;
using System.Windows.Controls;
using Selrera.KasaHazirlama.Core;

namespace Selrera.KasaHazirlama;

/// <summary>Geri alınacak uygulamayı seçme penceresi. Seçilen yedeğin yolu SecilenYol içinde döner.</summary>
public partial class GeriAlPenceresi : Window
{
    public sealed record Satir(string Yol, string Baslik, string Ayrinti);

    public string? SecilenYol { get; private set; }

    public GeriAlPenceresi(IEnumerable<(string Yol, YedekDosyasi Yedek)> yedekler)
    {
        InitializeComponent();
        // For example, a backup with 9 records shows its first six titles followed by " ve 3 madde
        // daha".
        Liste.ItemsSource = yedekler.Select(y => new Satir(
            y.Yol,
            $"{y.Yedek.Zaman:dd.MM.yyyy HH:mm}  —  {y.Yedek.Kayitlar.Count} madde" +
                (y.Yedek.GeriAlindi is {} t ? $"  (geri alındı {t:dd.MM.yyyy HH:mm})" : ""),
            y.Yedek.Kullanici + " · " +
                string.Join(", ", y.Yedek.Kayitlar.Take(6).Select(k => k.Baslik)) +
                (y.Yedek.Kayitlar.Count > 6 ? $" ve {y.Yedek.Kayitlar.Count - 6} madde daha" : ""))).ToList();
    }

    private void Liste_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
        GeriAlDugmesi.IsEnabled = Liste.SelectedItem is not null;

    private void Liste_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // A double-click while no row is selected does nothing.
        if (Liste.SelectedItem is not null)
            GeriAl_Click(sender, e);
    }

    private void GeriAl_Click(object sender, RoutedEventArgs e)
    {
        if (Liste.SelectedItem is not Satir satir)
            return;
        if (MessageBox.Show(this, satir.Baslik + "\n\nBu yedekteki ayarlar eski hâline döndürülsün mü?",
            "Geri al", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            return;

        // The path is set before DialogResult, so it is already filled in when ShowDialog returns
        // true.
        SecilenYol = satir.Yol;
        DialogResult = true;
    }
}
