/*
 * Implements a settings window for a desktop clock overlay with a live preview of the clock. A
 * caller sets the public properties ClockColor, ClockKind, ClockScale, ClockPlace and
 * RotationPeriod. Each setter copies its value into the matching controls and then calls an Init
 * method that updates the shared mClock model and the Analog and Digital canvases. Control event
 * handlers write user changes back into the same fields. The mboolControlSet flag keeps slider
 * events from feeding back while code moves a slider. ClockScale should be set before ClockPlace,
 * because placement reads the canvas sizes that scaling produces.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using forms = System.Windows.Forms;
using drawing = System.Drawing;


namespace LittlePlanetOnDesk
{
    /// <summary>
    /// Option.xaml の相互作用ロジック
    /// </summary>
    public partial class Option : Window
    {
        /// <summary>
        /// Starts true so slider events raised while InitializeComponent builds the controls are
        /// ignored; the constructor clears it at its end, and the setters raise it again around
        /// each programmatic slider change.
        /// </summary>
        bool mboolControlSet = true;        // コントロールを設定中か
        /// <summary>
        /// Stays false unless btnOk_Click runs, so closing through the close command leaves it
        /// false.
        /// </summary>
        public bool boolResultOK;           // OKボタンを押した場合にtrue
        /// <summary>
        /// Preview model shared by both clock canvases through DataContext; ClockColorInit replaces
        /// its ClockColor brush.
        /// </summary>
        LittlePlanet.clock mClock = new LittlePlanet.clock();
        // 基準
        double mAnalogWidthBase;
        /// <summary>
        /// These base sizes are captured once in the constructor from the XAML layout, before any
        /// scaling. ClockScaleInit always scales from them, so repeated resizing does not compound.
        /// </summary>
        double mAnalogHeightBase;
        double mDigitalWidthBase;
        double mDigitalHeightBase;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Option()
        {
            InitializeComponent();

            // 画像を表示
            drawing.Bitmap bmp = Properties.Resources.Logo;
            // Re-encodes the resource bitmap as PNG into memory so that a WPF decoder can turn it
            // into an ImageSource for the logo element.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

            System.Windows.Media.Imaging.BitmapDecoder decoder
                = new System.Windows.Media.Imaging.PngBitmapDecoder(
                        ms,
                        System.Windows.Media.Imaging.BitmapCreateOptions.None,
                        System.Windows.Media.Imaging.BitmapCacheOption.Default);

            // The first decoded frame is the whole PNG image.
            this.logo.Source = decoder.Frames[0];

            // 時計表示の基準
            mAnalogWidthBase = Analog.Width;
            mAnalogHeightBase = Analog.Height;
            mDigitalWidthBase = Digital.Width;
            mDigitalHeightBase = Digital.Height;

            // 時計表示のバインディング
            Digital.DataContext = mClock;
            // Both previews bind to the same model, so one color or time change reaches whichever
            // canvas is visible.
            Analog.DataContext = mClock;

            // コントロール設定完了
            mboolControlSet = false;
        }

        /// <summary>
        /// Okボタンを押した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.boolResultOK = true;
            this.Close();
        }
        
        /// <summary>
        /// ウインドウを閉じるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseCommandExecuted(object sender, ExecutedRoutedEventArgs e) 
        {
            this.Close();
        }

        /// <summary>
        /// 時計の色
        /// </summary>
        public System.Drawing.Color ClockColor
        {
            get
            {
                return mClockColor;
            }
            set
            {
                // Storing the value and then calling ClockColorInit pushes the color to the
                // preview brush, the button background and the opacity slider.
                mClockColor = value;
                ClockColorInit();
            }
        }
        private System.Drawing.Color mClockColor;

        /// <summary>
        /// 時計の種類
        /// </summary>
        public int ClockKind
        {
            get { return this.mClockKind; }
            set { this.mClockKind = value;
                // Assigning SelectedIndex raises cmbClock_SelectionChanged, but mClockKind is
                // already equal, so that handler does nothing and ClockKindInit runs once, on the
                // next line.
                cmbClock.SelectedIndex = mClockKind;    // 初期化する場合はプルダウンを設定して表示に反映させる
                ClockKindInit();
            }
        }
        private int mClockKind;     // 0 非表示 1 アナログ時計 2 デジタル時計（24時間） 3 デジタル時計（12時間）

        /// <summary>
        /// 時計の大きさ
        /// </summary>
        public float ClockScale
        {
            get { return mClockScale; }
            set { mClockScale = value;
                // 値を表示に反映させてClockScaleInitを呼ぶ
                mboolControlSet = true;
                sldSize.Value = mClockScale;
                mboolControlSet = false;

                ClockScaleInit(); }
        }
        private float   mClockScale;

        /// <summary>
        /// 色の初期化
        /// </summary>
        private void ClockColorInit()
        {
            mClock.ClockColor
                = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(mClockColor.A, mClockColor.R, mClockColor.G, mClockColor.B)
                    );
            btnColor.Background = mClock.ClockColor;

            // 値を表示に反映させる
            mboolControlSet = true;
            // Maps alpha 0–255 to the 0–1 slider range; for example A = 128 gives about 0.502. The
            // flag stops sldOpacity_ValueChanged from rebuilding the color from the slider.
            sldOpacity.Value = mClockColor.A / 255.0;
            mboolControlSet = false;
        }

        /// <summary>
        /// 時計の表示を初期化する
        /// </summary>
        private void ClockKindInit()
        {
            // Kind 0 hides both canvases and returns before any time is drawn.
            if(0 == mClockKind)
            {
                // 非表示
                Analog.Visibility = System.Windows.Visibility.Hidden;
                Digital.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            if(1 == mClockKind)
            {
                // アナログ時計表示
                Analog.Visibility = System.Windows.Visibility.Visible;
                Digital.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // デジタル時計表示
                Analog.Visibility = System.Windows.Visibility.Hidden;
                Digital.Visibility = System.Windows.Visibility.Visible;
            }

            // 表示を時計に合わせる
            DateTime date = DateTime.Now;

            // Any kind other than 1, including 2 and 3, draws the digital clock; DigitalClock
            // itself decides between 24-hour and 12-hour format.
            if(1==mClockKind)
            {
                // アナログ時計
                AnalogClock(date);
            }
            else
            {
                // デジタル時計
                DigitalClock(date);
            }
        }

        /// <summary>
        /// 時計の大きさを初期化する
        /// </summary>
        private void ClockScaleInit()
        {
            // サイズを設定
            double max_size = this.Window.Height * mClockScale;

            // The clock's width becomes the fraction mClockScale of the element named Window's
            // height. For example, a height of 300 with a scale of 0.5 gives 150, and a base width
            // of 100 gives a factor of 1.5.
            this.AnalogScale.ScaleX
                = max_size / mAnalogWidthBase;
            // Using the same factor on both axes keeps each clock's proportions.
            this.AnalogScale.ScaleY = AnalogScale.ScaleX;

            this.DigitalScale.ScaleX
                = max_size / mDigitalWidthBase;
            this.DigitalScale.ScaleY = DigitalScale.ScaleX;

            // Canvasのサイズを設定する
            this.Analog.Width = mAnalogWidthBase * AnalogScale.ScaleX;
            // The canvas size is resized to the scaled content so that the placement methods,
            // which read Width and Height, see the visible size.
            this.Analog.Height = mAnalogHeightBase * AnalogScale.ScaleY;

            this.Digital.Width = mDigitalWidthBase * DigitalScale.ScaleX;
            this.Digital.Height = mDigitalHeightBase * DigitalScale.ScaleY;
        }

        /// <summary>
        /// 時計の位置
        /// </summary>
        public int ClockPlace
        {
            get { return mClockPlace; }
            set
            {
                mClockPlace = value;
                // Placement reads the current Analog and Digital sizes, so it should follow any
                // change to ClockScale.
                ClockPlaceInit();
            }
        }
        private int mClockPlace;    // 0 左上 1 上中央 2 右上 3 左中 4 中央 5 右中 6 左下 7 下中央 8 右下

        /// <summary>
        /// 時計の位置を初期化する
        /// </summary>
        private void ClockPlaceInit()
        {
            // Both clocks are placed on every call, whichever one is visible. A value outside 0–8
            // matches no case and leaves the positions unchanged.
            switch(mClockPlace)
            {
                case 0:
                    DigitalLeft();
                    DigitalTop();
                    AnalogLeft();
                    AnalogTop();
                    break;
                case 1:
                    DigitalCenterH();
                    DigitalTop();
                    AnalogCenterH();
                    AnalogTop();
                    break;
                case 2:
                    DigitalRight();
                    DigitalTop();
                    AnalogRight();
                    AnalogTop();
                    break;
                case 3:
                    DigitalLeft();
                    DigitalCenterV();
                    AnalogLeft();
                    AnalogCenterV();
                    break;
                case 4:
                    DigitalCenterH();
                    DigitalCenterV();
                    AnalogCenterH();
                    AnalogCenterV();
                    break;
                case 5:
                    DigitalRight();
                    DigitalCenterV();
                    AnalogRight();
                    AnalogCenterV();
                    break;
                case 6:
                    DigitalLeft();
                    DigitalBottom();
                    AnalogLeft();
                    AnalogBottom();
                    break;
                case 7:
                    DigitalCenterH();
                    DigitalBottom();
                    AnalogCenterH();
                    AnalogBottom();
                    break;
                case 8:
                    DigitalRight();
                    DigitalBottom();
                    AnalogRight();
                    AnalogBottom();
                    break;
            }
        }

        /// <summary>
        /// 時計を左に表示する
        /// </summary>
        private void DigitalLeft()
        {
            this.Digital.SetValue(Canvas.LeftProperty, 2.0);
        }

        /// <summary>
        /// 時計を水平センターに表示する
        /// </summary>
        private void DigitalCenterH()
        {
            // Centers with a 2-pixel offset; for example, a width of 400 and a clock width of 150
            // give 2 + 125 = 127.
            this.Digital.SetValue(Canvas.LeftProperty, 2.0 + (Window.Width - Digital.Width) * 0.5);
        }

        /// <summary>
        /// 時計を右に表示する
        /// </summary>
        private void DigitalRight()
        {
            // Leaves the same 2-pixel margin at the right edge as DigitalLeft leaves at the left.
            this.Digital.SetValue(Canvas.LeftProperty, this.Window.Width - 2.0 - this.Digital.Width);
        }

        /// <summary>
        /// 時計を上に表示する
        /// </summary>
        private void DigitalTop()
        {
            this.Digital.SetValue(Canvas.TopProperty, 2.0);
        }

        /// <summary>
        /// 時計を垂直センターに表示する
        /// </summary>
        private void DigitalCenterV()
        {
            this.Digital.SetValue(Canvas.TopProperty, 2.0 + (Window.Height - Digital.Height) * 0.5);
        }

        /// <summary>
        /// 時計を下に表示する
        /// </summary>
        private void DigitalBottom()
        {
            this.Digital.SetValue(Canvas.TopProperty, this.Window.Height - 2.0 - this.Digital.Height);
        }

        /// <summary>
        /// 時計を左に表示する
        /// </summary>
        private void AnalogLeft()
        {
            this.Analog.SetValue(Canvas.LeftProperty, 2.0);
        }

        /// <summary>
        /// 時計を水平センターに表示する
        /// </summary>
        private void AnalogCenterH()
        {
            this.Analog.SetValue(Canvas.LeftProperty, 2.0 + (Window.Width - Analog.Width) * 0.5);
        }

        /// <summary>
        /// 時計を右に表示する
        /// </summary>
        private void AnalogRight()
        {
            this.Analog.SetValue(Canvas.LeftProperty, this.Window.Width - 2.0 - this.Analog.Width);
        }

        /// <summary>
        /// 時計を上に表示する
        /// </summary>
        private void AnalogTop()
        {
            this.Analog.SetValue(Canvas.TopProperty, 2.0);
        }

        /// <summary>
        /// 時計を垂直センターに表示する
        /// </summary>
        private void AnalogCenterV()
        {
            this.Analog.SetValue(Canvas.TopProperty, 2.0 + (Window.Height - Analog.Height) * 0.5);
        }

        /// <summary>
        /// 時計を下に表示する
        /// </summary>
        private void AnalogBottom()
        {
            this.Analog.SetValue(Canvas.TopProperty, Window.Height - 2.0 - Analog.Height);
        }

        /// <summary>
        /// 回転周期
        /// </summary>
        public int RotationPeriod
        {
            get
            {
                // Radio buttons are checked in order, and any state with neither Minute nor Hour
                // checked is reported as Day.
                if (rdoMinute.IsChecked == true) { return (int)(LittlePlanet.RotationPeriodKind.Minute); }
                if (rdoHour.IsChecked == true) { return (int)(LittlePlanet.RotationPeriodKind.Hour); }

                return (int)LittlePlanet.RotationPeriodKind.Day;
            }
            set
            {
                // A value that is not one of the three kinds matches no case and leaves the radio
                // buttons as they were.
                switch ((LittlePlanet.RotationPeriodKind)value)
                {
                    case LittlePlanet.RotationPeriodKind.Minute:
                        rdoMinute.IsChecked = true;
                        break;
                    case LittlePlanet.RotationPeriodKind.Hour:
                        rdoHour.IsChecked = true;
                        break;
                    case LittlePlanet.RotationPeriodKind.Day:
                        rdoDay.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// アナログ時計の時間を表示する
        /// </summary>
        /// <param name="date"></param>
        private void AnalogClock(DateTime date)
        {
            // At 3:30:15 this gives 90°; the minute hand gets 360 × 30.25 / 60 = 181.5°.
            this.SecondHand.Angle = (360 * date.Second / 60.0);
            this.MinuteHand.Angle = (360.0 * (date.Minute + date.Second / 60.0) / 60);
            // Hour uses 0–23, so 15:30 gives 465°, which is the same position as 3:30 (105°).
            this.HourHand.Angle = (360.0 * (date.Hour + date.Minute / 60.0) / 12);
        }

        /// <summary>
        /// デジタル時計
        /// </summary>
        /// <param name="date"></param>
        private void DigitalClock(DateTime date)
        {
            this.txtSecond.Text = date.ToString("ss");

            string stdTime;
            // Kind 3 uses the 12-hour "hh" format plus an AM/PM marker; every other kind uses
            // 24-hour "HH" and clears the marker.
            if(3==mClockKind)
            {
                stdTime = date.ToString("hh:mm");

                // Hours 0–11 are AM and 12–23 are PM; for example, 12:05 shows as 12:05 PM.
                if (12 > date.Hour)
                {
                    if (this.txtAMPM.Text != "AM") { this.txtAMPM.Text = "AM"; }
                }
                else
                {
                    if (this.txtAMPM.Text != "PM") { this.txtAMPM.Text = "PM"; }
                }
            }
            else
            {
                stdTime = date.ToString("HH:mm");

                if (this.txtAMPM.Text != "") { this.txtAMPM.Text = ""; }
            }
            // Text is written only when it differs, which avoids needless updates to the binding
            // and layout.
            if (this.txtTime.Text != stdTime) { this.txtTime.Text = stdTime; }
        }

        /// <summary>
        /// 時計（デジタルとアナログ）をクリックした場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Splits the area into thirds: a column index 0–2 plus 0, 3 or 6 for the row gives the
            // 0–8 place code.
            Point p = e.GetPosition(this.Window);

            if (p.X < this.Window.Width * 0.33){ mClockPlace = 0; }
            else if (p.X < this.Window.Width * 0.66) { mClockPlace = 1; }
            else { mClockPlace = 2; }

            // For example, a click at (300, 50) in a 400×300 area falls in column 2 and the top
            // row, giving place 2, top right.
            if (p.Y < this.Window.Height * 0.33) { mClockPlace += 0; }
            else if (p.Y < this.Window.Height * 0.66) { mClockPlace += 3; }
            else { mClockPlace += 6; }

            this.ClockPlaceInit();
        }

        /// <summary>
        /// 時計の種類を変更した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbClock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The comparison skips the reinitialization triggered by the ClockKind setter, which
            // has already stored the same index.
            if(mClockKind != this.cmbClock.SelectedIndex)
            {
                mClockKind = this.cmbClock.SelectedIndex;
                this.ClockKindInit();
            }
        }

        /// <summary>
        /// 時計サイズを変更した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reacts only to user drags; programmatic changes from the ClockScale setter are
            // skipped under the flag.
            if(false==mboolControlSet)
            {
                // 値を書き換えられた場合
                mClockScale = (float)this.sldSize.Value;
                // Repositioning follows the resize because the left, right, center and bottom
                // offsets depend on the new canvas size.
                ClockScaleInit();

                // サイズを調整した結果、収まりのよい位置に再設定する
                ClockPlaceInit();
            }
        }

        /// <summary>
        /// 時計の色を変更した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            forms.ColorDialog dlg = new forms.ColorDialog();

            dlg.AllowFullOpen = true;
            dlg.FullOpen = true;
            dlg.ShowHelp = false;
            // The custom colors are seeded from a value on LittlePlanet. They are written back on
            // the next line whatever the dialog result, so colors the user defined are kept even
            // after Cancel.
            dlg.CustomColors = LittlePlanet.CustomColors;
            dlg.Color = mClockColor;

            forms.DialogResult result = dlg.ShowDialog();
            LittlePlanet.CustomColors = dlg.CustomColors;   // 作成した色を次回のために保存する

            // The alpha comes from the opacity slider and only red, green and blue from the
            // dialog. A slider value of 1.0 gives 255.99, which truncates to 255, and 0.5 gives
            // 127.
            if(forms.DialogResult.OK == result)
            {
                // 赤青緑だけ変更する
                mClockColor
                    = drawing.Color.FromArgb((int)(sldOpacity.Value * 255.99), dlg.Color);
                ClockColorInit();
            }
        }

        /// <summary>
        /// 透明度を変更した場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the current RGB and replaces only the alpha. ClockColorInit then writes the
            // slider back under the flag, so this handler is not re-entered.
            if(false==mboolControlSet)
            {
                // 値を変更された場合のみ
                mClockColor
                    = drawing.Color.FromArgb((int)(sldOpacity.Value * 255.99), mClockColor);
                ClockColorInit();
            }
        }
    }
}
