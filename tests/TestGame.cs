using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono wants one form at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonsterRunner3D.Tests
{
    // GameForm as Program makes it; keys and clicks arrive through Control's own event raisers,
    // and the game is stepped and read through its private members.
    class TestGame : GameForm
    {
        public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        public void Release(Keys key) { OnKeyUp(new KeyEventArgs(key)); }
        public void LeftClick() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 512, 320, 0)); }

        // Runs the game's own fixed 0.016 s steps for about this long.
        public void Run(float seconds)
        {
            MethodInfo update = typeof(GameForm).GetMethod("UpdateGame", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < Math.Round(seconds / 0.016f); i++) update.Invoke(this, new object[] { 0.016f });
        }

        public void Detonate(Vec3 pos)
        {
            typeof(GameForm).GetMethod("Detonate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { pos });
        }

        public T Get<T>(string name) { return (T)Field(name).GetValue(this); }
        public void Set(string name, object value) { Field(name).SetValue(this, value); }

        private static FieldInfo Field(string name)
        {
            return typeof(GameForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public Bitmap Picture()
        {
            var bmp = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bmp)) OnPaint(new PaintEventArgs(g, ClientRectangle));
            return bmp;
        }
    }
}
