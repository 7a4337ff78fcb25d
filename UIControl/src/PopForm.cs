/*
 * Shows a borderless, topmost pop-up message that fades in, stays for a while, then fades out and
 * closes itself. Each open pop-up takes the lowest free slot number in the shared static usedid
 * list. The slot decides which column and row it fills, counting from the bottom right of the
 * primary screen's working area. A 50 ms timer runs the fade-in, hold and fade-out states, and
 * hovering over the pop-up holds it fully visible. Closing the pop-up releases its slot for the
 * next one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Media;

namespace UIControl
{
    /// <summary>
    /// 《PopForm》是一个电视新闻类型的消息提示控件
    /// </summary>
    public partial class PopForm : Form
    {
        /// <summary>
        /// Hold time in milliseconds. With the 50 ms timer interval it comes to 80 ticks.
        /// </summary>
        const int time = 4000;

        /// <summary>
        /// 使用默认颜色的构造函数
        /// </summary>
        public PopForm()
        {
            InitializeComponent();
        }
        System.Media.SoundPlayer SoundPlayer = new System.Media.SoundPlayer(Resource.notify);

        protected void PlaySound()
        {
            SoundPlayer.Play();
        }

        /// <summary>
        /// 提示的标题和正文
        /// </summary>
        protected void SetMessage(string title, string text)
        {
            // The labels have transparent backgrounds so the form's background image shows
            // through. The title is bold at the top, and the body fills a 221 x 95 box below it.
            Controls.Add(new Label { Text = title, Location = new Point(12, 12), AutoSize = true, BackColor = Color.Transparent, Font = new Font(Font, FontStyle.Bold) });
            Controls.Add(new Label { Text = text, Location = new Point(12, 40), Size = new Size(221, 95), BackColor = Color.Transparent });
        }

        /// <summary>
        /// 窗体被加载时，让窗体淡入
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            id = 0;
            bool idUsed = false;
            int i = 0;
            //二重循环检查是否被占用
            do
            {
                // Finds the lowest free slot by rescanning the list after each hit. For used slots
                // {0, 1, 3}, id moves 0 → 1 → 2 and stops at 2. An empty list leaves id at 0.
                for (i = 0; i <= usedid.Count - 1; i++)
                {
                    if (id == Convert.ToInt32(usedid[i]))
                    {
                        //若被占用跳出上一循环
                        id = id + 1;
                        idUsed = true;
                        break;
                    }
                    else
                    {
                        idUsed = false;
                    }
                }
            } while (idUsed);
            //若未占用则添加
            usedid.Add(id);
            //获得当前Screen的工作区域大小，（去掉系统栏之类的剩下区域）
            System.Drawing.Rectangle rectV = Screen.PrimaryScreen.WorkingArea;
            // Number of pop-ups that fit in one column. With a working height of 1040 and a form
            // height of 145, 1040 / 150 = 6.
            int column = rectV.Height / (this.Size.Height + 5);
            //根据占用ID计算出所占栏列，根据ID计算出该在当前列的位置
            p.X = Screen.PrimaryScreen.WorkingArea.Width - (Size.Width + 10) * (id / column + 1);
            // With 6 per column, id 7 goes in the second column from the right (7/6 = 1) and the
            // second row from the bottom (7%6 = 1).
            p.Y = Screen.PrimaryScreen.WorkingArea.Height - (Size.Height + 5) * ((id % column) + 1);
            Location = p;
            rect.Size = this.Size;
            Opacity = 0;
            // Ticks left in the hold state: 4000 / 50 = 80.
            delay = time / Timer.Interval;
            Timer.Start();
        }
        protected Point p = new Point();
        protected Rectangle rect = new Rectangle();

        protected int count;
        protected int delay;
        protected int id;
        protected int state;
        protected bool delayflag;

        protected void Timer_Tick(object sender, EventArgs e)
        {
            //显示窗体的开头
            if (state == 0)
            {
                //逐步提高透明度，10次完成
                if (count < 10)
                {
                    // Ten steps of 0.1 take the form from clear to solid in about 500 ms.
                    Opacity = Opacity + 0.1;
                    count++;
                }
                else if (count == 10)
                {
                    state = 1;
                }
            }
            //停留窗体的开头部分
            if (state == 1 & !delayflag)
            {
                if (delay > 0)
                {
                    delay--;
                }
                else if (delay == 0)
                {
                    state = 2;
                }
            }
            //关闭窗体
            if (state == 2)
            {
                //逐步降低透明度
                if (count > 0)
                {
                    Opacity = Opacity - 0.1;
                    count--;
                }
                else if (count == 0)
                {
                    Timer.Stop();
                    Close();
                }
            }
            //检测鼠标位置
            rect.Location = Location;
            // While the cursor is over the form, the pop-up goes back to the hold state at full
            // opacity, and the countdown is reset and frozen. It resumes once the cursor leaves.
            if (rect.Contains(Control.MousePosition))
            {
                state = 1;
                Opacity = 1;
                delayflag = true;
                delay = time / Timer.Interval;
            }
            else
            {
                delayflag = false;
            }

        }

        /// <summary>
        /// Shared by every PopForm instance, so pop-ups open at the same time get different slots.
        /// </summary>
        protected static ArrayList usedid = new ArrayList();
        /// <summary>
        /// 当窗体被关闭时，将占用ID资源的标志清理掉
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            usedid.Remove(id);
        }

        protected void pbClose_MouseClick(object sender, MouseEventArgs e)
        {
            // Closes at once, skipping the fade-out. OnClosed still frees the slot.
            Timer.Stop();
            Close();
        }
    }
}
