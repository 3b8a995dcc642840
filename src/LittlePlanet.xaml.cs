/*
 * Shows a desk window with a planet image and an optional analog or digital clock, both driven by
 * the current time. A one-second DispatcherTimer calls Timer_Tick, which sets the clock hands, the
 * digital text and the planet's rotation angle. The settings live in private fields, and
 * SettingInit applies them to the window size, clock colour, visibility, scale and position. The
 * Option menu copies those fields into the dialog, writes them back on OK, updates the per-user
 * Run registry value and then calls SettingInit again.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using forms = System.Windows.Forms;
using drawing = System.Drawing;


namespace LittlePlanetOnDesk
{
    /// <summary>
    /// LittlePlanet.xaml の相互作用ロジック
    /// </summary>
    public partial class LittlePlanet : Window
    {
        /// <summary>
        /// 色の設定で作成した色（実行中は次の色の設定に引き継ぐ）
        /// </summary>
        public static int[] CustomColors;

        /// <summary>
        /// 回転周期
        /// </summary>
        public enum RotationPeriodKind { Minute, Hour, Day }

        /// <summary>
        /// 時計の表示（バインディングする値）
        /// </summary>
        public class clock : INotifyPropertyChanged
        {
            /// <summary>
            /// Raised by the ClockColor setter so that XAML bound to this object through the
            /// window's DataContext redraws in the new colour.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 時計の色
            /// </summary>
            public Brush ClockColor
            {
                get { return mClockColor; }
                set
                {
                    mClockColor = value;
                    // 変更を通知して表示に反映させる
                    if(null != PropertyChanged) { PropertyChanged(this, new PropertyChangedEventArgs("ClockColor")); }
                }
            }
            private Brush mClockColor;
        }

        /// <summary>
        /// Value name under the current user's Run key; its presence is what the Option dialog
        /// shows as "run at startup".
        /// </summary>
        const string mRunValueName = "LittlePlanetOnDesk";    // スタートアップに登録する名前
        /// <summary>
        /// Bound as the DataContext in the constructor, so every brush assigned here reaches the
        /// clock's colour bindings.
        /// </summary>
        clock mClock = new clock();
        DispatcherTimer mTimer = new DispatcherTimer();
        // 設定（起動時は既定値）
        drawing.Color mClockColor = drawing.Color.White;
        /// <summary>
        /// 0 hides the clock, 1 shows the analog clock, 2 shows a 24-hour digital clock and 3 shows
        /// a 12-hour digital clock with AM/PM.
        /// </summary>
        int mClockKind = 1;                 // アナログ時計
        /// <summary>
        /// Width of the clock as a fraction of the window height, so the default 0.3 on a 240-high
        /// window gives a 72-wide clock.
        /// </summary>
        float mClockScale = 0.3f;
        /// <summary>
        /// Cell 0 to 8 of a 3×3 grid, read row by row from the top left.
        /// </summary>
        int mClockPlace = 8;                // 右下
        RotationPeriodKind mRotationPeriod = RotationPeriodKind.Day;
        /// <summary>
        /// Sets the window height as 120 × (1 + value), so the default 1 gives 240 × 320.
        /// </summary>
        double mResolution = 1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LittlePlanet()
        {
            InitializeComponent();

            // 時計表示のバインディング
            this.Window.DataContext = mClock;

            // 1秒ごとに時計と惑星を更新する
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += Timer_Tick;
            mTimer.Start();

            // Runs after the timer starts, and because it calls Timer_Tick itself, the hands and
            // planet are right at once rather than after the first second.
            this.SettingInit();
        }

        /// <summary>
        /// 設定を表示に反映させる
        /// </summary>
        private void SettingInit()
        {
            // 描画領域：高さは120×(1+解像度)、幅はその4/3
            this.Window.Height = 120 * (1 + mResolution);
            // Example: with resolution 1 the height is 240, so the width is 320 and the planet
            // fills the same 320 × 240.
            this.Window.Width = this.Window.Height * 4 / 3;
            this.Planet.Width = this.Window.Width;
            this.Planet.Height = this.Window.Height;

            // 色
            mClock.ClockColor
                = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(mClockColor.A, mClockColor.R, mClockColor.G, mClockColor.B)
                    );

            // 種類 0 非表示 1 アナログ時計 2,3 デジタル時計
            this.Analog.Visibility = (1 == mClockKind) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            // Kinds 2 and 3 both show the digital clock, and kind 0 hides both clocks.
            this.Digital.Visibility = (1 < mClockKind) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            // 大きさと位置
            this.ClockPlaceInit(this.Analog, this.AnalogScale);
            // Both clocks are placed even when hidden, so switching the kind later needs no
            // further layout.
            this.ClockPlaceInit(this.Digital, this.DigitalScale);

            // 表示を時計に合わせる
            this.Timer_Tick(null, EventArgs.Empty);
        }

        /// <summary>
        /// 時計の大きさと位置を設定する（Optionのプレビューと同じ）
        /// </summary>
        /// <param name="canvas">時計</param>
        /// <param name="scale">時計の拡大縮小</param>
        private void ClockPlaceInit(Canvas canvas, ScaleTransform scale)
        {
            // 一番長い辺（幅）を描画領域の高さ×大きさにする
            scale.ScaleX = this.Window.Height * mClockScale / canvas.Width;
            // One scale for both axes keeps the clock's aspect ratio. Example: height 240, scale
            // 0.3 and a canvas 100 wide give 0.72.
            scale.ScaleY = scale.ScaleX;

            // 0 左上 1 上中央 2 右上 3 左中 4 中央 5 右中 6 左下 7 下中央 8 右下
            canvas.SetValue(Canvas.LeftProperty, PlacePosition(mClockPlace % 3, this.Window.Width, canvas.Width * scale.ScaleX));
            // Example: place 8 gives column 8 % 3 = 2 (right) and row 8 / 3 = 2 (bottom).
            canvas.SetValue(Canvas.TopProperty, PlacePosition(mClockPlace / 3, this.Window.Height, canvas.Height * scale.ScaleY));
        }

        /// <summary>
        /// 時計の位置（0 左・上 1 センター 2 右・下）
        /// </summary>
        /// <param name="index">0～2</param>
        /// <param name="area">描画領域の幅・高さ</param>
        /// <param name="size">時計の幅・高さ</param>
        private static double PlacePosition(int index, double area, double size)
        {
            // Keeps a 2-unit margin from the left or top edge.
            if(0 == index) { return 2.0; }
            // Centres the clock. Example: area 320 and size 72 give 2 + 124 = 126, a 2-unit offset
            // from true centre.
            if(1 == index) { return 2.0 + (area - size) * 0.5; }
            // Any index above 1 aligns to the right or bottom edge with a 2-unit margin. Example:
            // 320 − 2 − 72 = 246.
            return area - 2.0 - size;
        }

        /// <summary>
        /// 1秒ごとの更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // One reading of the clock is used for every hand, the text and the planet, so they
            // cannot disagree across a second boundary.
            DateTime date = DateTime.Now;

            // アナログ時計
            this.SecondHand.Angle = (360 * date.Second / 60.0);
            this.MinuteHand.Angle = (360.0 * (date.Minute + date.Second / 60.0) / 60);
            // The angle can pass 360. Example: at 15:30 it is 360 × 15.5 / 12 = 465, which is
            // drawn the same as 105.
            this.HourHand.Angle = (360.0 * (date.Hour + date.Minute / 60.0) / 12);

            // デジタル時計
            this.txtSecond.Text = date.ToString("ss");
            // Only kind 3 uses the 12-hour format with an AM/PM marker.
            if(3 == mClockKind)
            {
                this.txtTime.Text = date.ToString("hh:mm");
                this.txtAMPM.Text = (12 > date.Hour) ? "AM" : "PM";
            }
            else
            {
                this.txtTime.Text = date.ToString("HH:mm");
                this.txtAMPM.Text = "";
            }

            // 惑星：回転周期のうち経過した秒数の割合だけ回す
            double period = 86400;
            if(RotationPeriodKind.Minute == mRotationPeriod) { period = 60; }
            if(RotationPeriodKind.Hour == mRotationPeriod) { period = 3600; }
            // The angle is the elapsed part of the current period. Example: with Hour at 10:15:30,
            // 36930 % 3600 = 930 s, giving 93°.
            this.PlanetRotation.Angle = 360 * (date.TimeOfDay.TotalSeconds % period) / period;
        }

        /// <summary>
        /// スタートアップのレジストリキーを開く
        /// </summary>
        /// <returns></returns>
        private static RegistryKey RunKey()
        {
            // CreateSubKey opens the key, or creates it if absent, so the callers always get a
            // writable key.
            return Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
        }

        /// <summary>
        /// オプションを選んだ場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuOption_Click(object sender, RoutedEventArgs e)
        {
            Option dlg = new Option();

            // 現在の設定をダイアログに渡す（大きさは位置より先に設定する）
            dlg.ClockColor = mClockColor;
            dlg.ClockKind = mClockKind;
            dlg.ClockScale = mClockScale;
            dlg.ClockPlace = mClockPlace;
            dlg.RotationPeriod = (int)mRotationPeriod;
            dlg.sldResolution.Value = mResolution;
            dlg.chkTopmost.IsChecked = this.Topmost;
            dlg.chkTaskbar.IsChecked = this.ShowInTaskbar;
            dlg.chkConstellation.IsChecked = (System.Windows.Visibility.Visible == this.imgConstellation.Visibility);
            dlg.image1.Source = this.image1.Source;
            using(RegistryKey key = RunKey())
            {
                // Any value under the name counts as registered, whatever path it holds.
                dlg.chkRunStart.IsChecked = (null != key.GetValue(mRunValueName));
            }

            dlg.ShowDialog();

            // The dialog's own flag, not ShowDialog's return value, decides whether settings are
            // applied.
            if(false == dlg.boolResultOK)
            {
                // キャンセルした場合は何も変えない
                return;
            }

            // ダイアログの設定を反映させる
            mClockColor = dlg.ClockColor;
            mClockKind = dlg.ClockKind;
            mClockScale = dlg.ClockScale;
            mClockPlace = dlg.ClockPlace;
            mRotationPeriod = (RotationPeriodKind)dlg.RotationPeriod;
            mResolution = dlg.sldResolution.Value;
            this.Topmost = (true == dlg.chkTopmost.IsChecked);
            this.ShowInTaskbar = (true == dlg.chkTaskbar.IsChecked);
            this.imgConstellation.Visibility
                = (true == dlg.chkConstellation.IsChecked) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            using(RegistryKey key = RunKey())
            {
                // Passing false to DeleteValue means a missing value raises no error when startup
                // is turned off.
                if(true == dlg.chkRunStart.IsChecked) { key.SetValue(mRunValueName, forms.Application.ExecutablePath); }
                else { key.DeleteValue(mRunValueName, false); }
            }

            // Recomputes the window size, clock layout and colour from the new fields and
            // refreshes the display at once.
            this.SettingInit();
        }

        /// <summary>
        /// 日本語を選んだ場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuJapanese_Click(object sender, RoutedEventArgs e)
        {
            // Switches the UI resources to Japanese without reopening the window.
            CultureResources.ChangeCulture(new CultureInfo("ja"));
        }

        /// <summary>
        /// Englishを選んだ場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuEnglish_Click(object sender, RoutedEventArgs e)
        {
            // Switches the UI resources to English without reopening the window.
            CultureResources.ChangeCulture(new CultureInfo("en"));
        }

        /// <summary>
        /// 終了を選んだ場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window is the only exit this menu offers.
            this.Close();
        }
    }
}
