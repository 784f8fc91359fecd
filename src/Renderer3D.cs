using System;
using System.Collections.Generic;
using System.Drawing;

namespace MonsterRunner3D
{
    // A small perspective renderer on System.Drawing: the eye looks along its yaw, with no pitch.
    public static class Renderer3D
    {
        private const float Near = 0.1f;

        public static void DrawRoad(Graphics g, Vec3 camPos, float camYaw, int w, int h)
        {
            using (var sky = new SolidBrush(Color.FromArgb(58, 36, 72))) g.FillRectangle(sky, 0, 0, w, h / 2);
            using (var grass = new SolidBrush(Color.FromArgb(38, 84, 40))) g.FillRectangle(grass, 0, h / 2, w, h - h / 2);
            float z = camPos.Z;
            FillPoly(g, Quad(-10f, 10f, z - 300f, z + 300f), Color.FromArgb(70, 70, 76), camPos, camYaw, w, h);
            // Centre-line dashes sit at fixed places on the road, so they pass by as the player runs.
            for (float d = (float)Math.Floor(z / 8f) * 8f - 120f; d < z + 120f; d += 8f)
                FillPoly(g, Quad(-0.15f, 0.15f, d, d + 4f), Color.WhiteSmoke, camPos, camYaw, w, h);
        }

        public static void DrawFirecracker(Graphics g, Vec3 pos, float spin, Vec3 camPos, float camYaw, int w, int h)
        {
            DrawBox(g, pos, new Vec3(0.7f, 0.2f, 0.2f), spin, Color.Red, camPos, camYaw, w, h);
            // The fuse at one end.
            Vec3 fuse = pos + new Vec3((float)Math.Cos(spin), 0, -(float)Math.Sin(spin)) * 0.42f;
            DrawBox(g, fuse, new Vec3(0.14f, 0.05f, 0.05f), spin, Color.Gold, camPos, camYaw, w, h);
        }

        public static void DrawMonster(Graphics g, Monster m, Vec3 camPos, float camYaw, int w, int h)
        {
            float s = m.Scale;
            float pale = Math.Min(1f, m.HitFlash) * 0.7f;
            Color body = TowardWhite(Color.FromArgb(30, 70, 230), pale);
            Color leg = TowardWhite(Color.FromArgb(20, 45, 160), pale);
            Vec3 bodySize = new Vec3(1.4f, 0.9f, 1.8f) * s;
            var parts = new List<(Vec3 c, Vec3 size, float rot, Color col)>();
            if (m.IsBlownUp)
            {
                parts.Add((m.PiecePos[0], bodySize, m.Yaw, body));
                for (int i = 1; i < 9; i++) parts.Add((m.PiecePos[i], new Vec3(0.16f, 0.16f, 1.3f) * s, m.Yaw + i * 0.8f, leg));
            }
            else
            {
                // A point given in the monster's own frame: x to its right, z ahead.
                float sn = (float)Math.Sin(m.Yaw), cs = (float)Math.Cos(m.Yaw);
                Func<float, float, float, Vec3> at = (x, y, z) => m.Position + new Vec3(cs * x + sn * z, y, -sn * x + cs * z) * s;
                parts.Add((at(0, 1.1f, 0), bodySize, m.Yaw, body));
                parts.Add((at(-0.3f, 1.3f, 0.92f), new Vec3(0.2f, 0.2f, 0.1f) * s, m.Yaw, Color.Yellow));
                parts.Add((at(0.3f, 1.3f, 0.92f), new Vec3(0.2f, 0.2f, 0.1f) * s, m.Yaw, Color.Yellow));
                // Four legs a side; neighbours and opposite legs swing out of step.
                for (int i = 0; i < 8; i++)
                {
                    float side = i < 4 ? -1f : 1f;
                    float phase = m.WalkPhase + (i % 4) * (float)Math.PI / 2 + (i < 4 ? 0 : (float)Math.PI);
                    float z = -0.75f + 0.5f * (i % 4) + (float)Math.Sin(phase) * 0.3f;
                    float lift = Math.Max(0, (float)Math.Cos(phase)) * 0.25f;
                    parts.Add((at(side * 1.05f, 1.35f + lift, z), new Vec3(0.7f, 0.16f, 0.16f) * s, m.Yaw, leg));
                    parts.Add((at(side * 1.4f, 0.675f + lift, z), new Vec3(0.16f, 1.35f, 0.16f) * s, m.Yaw, leg));
                }
            }
            // Far parts first, so near ones cover them.
            parts.Sort((a, b) => (b.c - camPos).Length().CompareTo((a.c - camPos).Length()));
            foreach (var p in parts) DrawBox(g, p.c, p.size, p.rot, p.col, camPos, camYaw, w, h);
        }

        public static void DrawBox(Graphics g, Vec3 center, Vec3 size, float rotY, Color col, Vec3 camPos, float camYaw, int w, int h)
        {
            float sn = (float)Math.Sin(rotY), cs = (float)Math.Cos(rotY);
            // Half-size axes of the turned box.
            Vec3 ax = new Vec3(cs, 0, -sn) * (size.X / 2), ay = new Vec3(0, size.Y / 2, 0), az = new Vec3(sn, 0, cs) * (size.Z / 2);
            // Each face: its outward half-axis, the two that span it, and the light it gets.
            Vec3[] normal = { ax, ax * -1, ay, ay * -1, az, az * -1 };
            Vec3[] u = { ay, ay, az, az, ax, ax };
            Vec3[] v = { az, az, ax, ax, ay, ay };
            float[] light = { 0.8f, 0.55f, 1f, 0.4f, 0.7f, 0.6f };
            for (int i = 0; i < 6; i++)
            {
                Vec3 fc = center + normal[i];
                Vec3 toEye = camPos - fc;
                // Only faces turned toward the eye; for a box they never overlap.
                if (normal[i].X * toEye.X + normal[i].Y * toEye.Y + normal[i].Z * toEye.Z <= 0) continue;
                Color shaded = Color.FromArgb((int)(col.R * light[i]), (int)(col.G * light[i]), (int)(col.B * light[i]));
                FillPoly(g, new[] { fc + u[i] + v[i], fc - u[i] + v[i], fc - u[i] - v[i], fc + u[i] - v[i] }, shaded, camPos, camYaw, w, h);
            }
        }

        private static Color TowardWhite(Color c, float k)
        {
            return Color.FromArgb(c.R + (int)((255 - c.R) * k), c.G + (int)((255 - c.G) * k), c.B + (int)((255 - c.B) * k));
        }

        private static Vec3[] Quad(float x0, float x1, float z0, float z1)
        {
            return new[] { new Vec3(x0, 0, z0), new Vec3(x1, 0, z0), new Vec3(x1, 0, z1), new Vec3(x0, 0, z1) };
        }

        // Fills a flat polygon given in the world, clipped against the near plane so that
        // nothing behind the eye is drawn.
        private static void FillPoly(Graphics g, Vec3[] pts, Color col, Vec3 camPos, float camYaw, int w, int h)
        {
            // World to eye space: X to the right, Y up, Z along the view.
            float sn = (float)Math.Sin(camYaw), cs = (float)Math.Cos(camYaw);
            var eye = new Vec3[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                Vec3 d = pts[i] - camPos;
                eye[i] = new Vec3(d.X * cs - d.Z * sn, d.Y, d.X * sn + d.Z * cs);
            }
            var screen = new List<PointF>();
            for (int i = 0; i < eye.Length; i++)
            {
                Vec3 a = eye[i], b = eye[(i + 1) % eye.Length];
                if (a.Z >= Near) screen.Add(Project(a, w, h));
                if ((a.Z >= Near) != (b.Z >= Near)) screen.Add(Project(a + (b - a) * ((Near - a.Z) / (b.Z - a.Z)), w, h));
            }
            if (screen.Count < 3) return;
            using (var brush = new SolidBrush(col)) g.FillPolygon(brush, screen.ToArray());
        }

        private static PointF Project(Vec3 c, int w, int h)
        {
            float f = w * 0.6f;
            return new PointF(w / 2f + c.X * f / c.Z, h / 2f - c.Y * f / c.Z);
        }
    }
}
