/*
 * Runs a first-person escape game in a Windows Forms window. A 16 ms timer advances the simulation
 * by a fixed 0.016 s step and then asks for a repaint. Painting projects the world through
 * Renderer3D from the player's position and yaw. Key and mouse handlers only set flags or throw a
 * firecracker, so all movement happens in UpdateGame on each tick. Thrown firecrackers fly under
 * gravity and detonate on the ground or near a monster, which spawns sparks and costs each monster
 * in range one hit point. The run ends when a standing monster gets within its collision radius,
 * and R then resets everything through InitWorld.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MonsterRunner3D
{
    public class GameForm : Form
    {
        private Timer gameTimer;
        private Random rnd = new Random();
        
        /// <summary>
        /// Eye height of 2.2 is the base height; head bob moves Y around it while the player walks.
        /// </summary>
        private Vec3 playerPos = new Vec3(0, 2.2f, 0);
        private float playerYaw = 0f; // Горизонтальный угол взгляда
        private int ammo = 0;
        private float survivalTime = 0;
        private bool isGameOver = false;
        /// <summary>
        /// Phase of the head-bob sine, which advances only on ticks where the player moves.
        /// </summary>
        private float headBob = 0;

        // Игровые объекты
        private List<Monster> monsters = new List<Monster>();
        private List<FirecrackerItem> roadPickups = new List<FirecrackerItem>();
        private List<ThrownFirecracker> thrown = new List<ThrownFirecracker>();
        private List<ExplosionParticle> particles = new List<ExplosionParticle>();

        // Клавиши управления
        private bool keyW, keyA, keyS, keyD, keyLeft, keyRight;
        /// <summary>
        /// World Z where the next road pickup is placed. It only grows during a run and goes back
        /// to 15 on reset.
        /// </summary>
        private float nextPickupZ = 15;
        /// <summary>
        /// Seconds since the last monster spawn.
        /// </summary>
        private float monsterSpawnTimer = 0;

        public GameForm()
        {
            this.Text = "3D Побег от 8-лапых синих монстров (C# 5 Math Engine)";
            this.ClientSize = new Size(1024, 640);
            this.DoubleBuffered = true;
            this.BackColor = Color.Black;
            
            InitWorld();

            this.KeyDown += OnKeyDown;
            this.KeyUp += OnKeyUp;
            this.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) ThrowFirecracker(); };

            gameTimer = new Timer();
            gameTimer.Interval = 16; // ~60 FPS
            gameTimer.Tick += (s, e) => {
                // Each tick advances the game by a fixed 0.016 s, whatever time has really passed,
                // so late ticks slow the game down instead of making it skip ahead.
                UpdateGame(0.016f);
                this.Invalidate();
            };
            gameTimer.Start();
        }

        /// <summary>
        /// Called by the constructor and by R after game over. The lists are cleared first so that
        /// a restart doesn't keep objects from the old run.
        /// </summary>
        private void InitWorld()
        {
            monsters.Clear();
            roadPickups.Clear();
            thrown.Clear();
            particles.Clear();
            playerPos = new Vec3(0, 2.2f, 0);
            playerYaw = 0;
            ammo = 3;
            survivalTime = 0;
            isGameOver = false;
            nextPickupZ = 15;

            // Спавн стартовых монстров вдали
            monsters.Add(new Monster(new Vec3(0, 0, -28), true, rnd));
            monsters.Add(new Monster(new Vec3(-6, 0, -18), false, rnd));
            monsters.Add(new Monster(new Vec3(6, 0, -22), false, rnd));

            // Starting from Z 15 with gaps of 12 to 26 m, these 15 pickups reach roughly Z 183 to
            // 379.
            for (int i = 0; i < 15; i++) SpawnPickupAhead();
        }

        private void SpawnPickupAhead()
        {
            float randomX = (float)(rnd.NextDouble() * 14.0 - 7.0); // В пределах +-7 м от центра дороги
            roadPickups.Add(new FirecrackerItem(new Vec3(randomX, 0.8f, nextPickupZ), (float)(rnd.NextDouble() * Math.PI * 2)));
            // The gap to the next pickup is between 12 and 26 m.
            nextPickupZ += 12f + (float)(rnd.NextDouble() * 14.0);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.W || e.KeyCode == Keys.Up) keyW = true;
            if (e.KeyCode == Keys.S || e.KeyCode == Keys.Down) keyS = true;
            if (e.KeyCode == Keys.A) keyA = true;
            if (e.KeyCode == Keys.D) keyD = true;
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Q) keyLeft = true;
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.E) keyRight = true;
            if (e.KeyCode == Keys.Space) ThrowFirecracker();
            // R is ignored while a run is still in progress.
            if (e.KeyCode == Keys.R && isGameOver) InitWorld();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.W || e.KeyCode == Keys.Up) keyW = false;
            if (e.KeyCode == Keys.S || e.KeyCode == Keys.Down) keyS = false;
            if (e.KeyCode == Keys.A) keyA = false;
            if (e.KeyCode == Keys.D) keyD = false;
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Q) keyLeft = false;
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.E) keyRight = false;
        }

        private void ThrowFirecracker()
        {
            // Does nothing once the game is over or when there is no ammo left.
            if (isGameOver || ammo <= 0) return;
            ammo--;
            // Бросок от игрока по направлению взгляда
            Vec3 throwDir = new Vec3((float)Math.Sin(playerYaw), 0.25f, (float)Math.Cos(playerYaw)).Normalize();
            // The firecracker starts 1.2 m out along the throw direction and 0.4 m below eye
            // level.
            Vec3 spawnPos = playerPos + (throwDir * 1.2f) - new Vec3(0, 0.4f, 0);
            thrown.Add(new ThrownFirecracker(spawnPos, throwDir * 24f));
        }

        private void UpdateGame(float dt)
        {
            // At game over the whole simulation freezes, including monsters and particles, but
            // painting goes on.
            if (isGameOver) return;
            survivalTime += dt;

            float turnSpeed = 2.4f;
            // Turns at 2.4 radians per second.
            if (keyLeft) playerYaw -= turnSpeed * dt;
            if (keyRight) playerYaw += turnSpeed * dt;

            // Вектор "вперед" и вектор "вправо" без дробей (чисто на sin/cos)
            Vec3 fwd = new Vec3((float)Math.Sin(playerYaw), 0, (float)Math.Cos(playerYaw));
            // At yaw 0, forward is (0,0,1) and right is (1,0,0), so the two stay perpendicular at
            // any yaw.
            Vec3 right = new Vec3((float)Math.Cos(playerYaw), 0, -(float)Math.Sin(playerYaw));

            Vec3 moveDir = new Vec3(0, 0, 0);
            if (keyW) moveDir += fwd;
            if (keyS) moveDir -= fwd;
            if (keyD) moveDir += right;
            if (keyA) moveDir -= right;

            // When opposite keys cancel, such as W with S, the vector is zero and can't be
            // normalized, so movement and head bob are skipped.
            if (moveDir.Length() > 0.01f)
            {
                // Normalizing keeps diagonal speed equal to straight speed: W with D gives length
                // √2 before this step.
                moveDir = moveDir.Normalize();
                float moveSpeed = 9.5f;
                playerPos += moveDir * (moveSpeed * dt);
                // Only X is clamped, so the player can run without limit along Z in either
                // direction.
                playerPos.X = Math.Max(-9.2f, Math.Min(9.2f, playerPos.X)); // Границы дороги

                headBob += dt * 12f;
                // Y moves ±0.12 around 2.2. When the player stops, Y keeps its last value.
                playerPos.Y = 2.2f + (float)Math.Sin(headBob) * 0.12f;
            }

            // Раскладка петард на дороге впереди
            while (nextPickupZ < playerPos.Z + 110) SpawnPickupAhead();

            // Сбор петард с дороги
            for (int i = roadPickups.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt doesn't shift items that haven't been
                // visited yet.
                FirecrackerItem fi = roadPickups[i];
                fi.Phase += dt * 3f;
                fi.Position.Y = 0.8f + (float)Math.Sin(fi.Phase) * 0.25f;
                // Distance is measured on the ground plane, so the bobbing height of the pickup
                // doesn't matter.
                float dist = (new Vec3(fi.Position.X, 0, fi.Position.Z) - new Vec3(playerPos.X, 0, playerPos.Z)).Length();
                if (dist < 1.8f) {
                    ammo++;
                    roadPickups.RemoveAt(i);
                } else if (fi.Position.Z < playerPos.Z - 40f) {
                    roadPickups.RemoveAt(i);
                }
            }

            // Физика полета и взрывы петард
            for (int i = thrown.Count - 1; i >= 0; i--)
            {
                ThrownFirecracker tf = thrown[i];
                // Firecrackers fall at 25 m/s² and sparks at 15 m/s².
                tf.Velocity.Y -= 25f * dt; // Гравитация
                tf.Position += tf.Velocity * dt;
                tf.Spin += dt * 15f;

                bool explodedOnImpact = false;
                foreach (Monster m in monsters)
                {
                    if (m.IsBlownUp) continue;
                    // The hit sphere has radius 1.4×Scale and is centred 1.1×Scale above the
                    // monster's base.
                    float hitRadius = 1.4f * m.Scale;
                    Vec3 target = m.Position + new Vec3(0, 1.1f * m.Scale, 0);
                    if ((tf.Position - target).Length() < hitRadius) { explodedOnImpact = true; break; }
                }

                // Both ground contact and a monster hit detonate the firecracker and remove it in
                // the same tick.
                if (tf.Position.Y <= 0.2f || explodedOnImpact)
                {
                    Detonate(tf.Position);
                    thrown.RemoveAt(i);
                }
            }

            // Частицы пиротехники
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                ExplosionParticle p = particles[i];
                p.Velocity.Y -= 15f * dt;
                p.Position += p.Velocity * dt;
                // A particle is removed as soon as its Life reaches zero.
                p.Life -= dt * 1.8f;
                if (p.Life <= 0) particles.RemoveAt(i);
            }

            // Появление новых монстров со временем
            monsterSpawnTimer += dt;
            // Monsters are never removed from the list here, so after five spawns on top of the
            // first three, the cap of 8 stops any more.
            if (monsterSpawnTimer > 9f && monsters.Count < 8)
            {
                monsterSpawnTimer = 0;
                float angle = (float)(rnd.NextDouble() * Math.PI * 2);
                // New monsters appear on a 32 m ring around the player, at a random angle.
                Vec3 offset = new Vec3((float)Math.Sin(angle) * 32f, 0, (float)Math.Cos(angle) * 32f);
                monsters.Add(new Monster(new Vec3(playerPos.X + offset.X, 0, playerPos.Z + offset.Z), false, rnd));
            }

            // Логика монстров и коллизии
            foreach (Monster m in monsters)
            {
                // Update runs for every monster, blown up or not, before the collision check.
                m.Update(dt, playerPos, rnd);
                if (!m.IsBlownUp)
                {
                    float dist = (new Vec3(m.Position.X, 0, m.Position.Z) - new Vec3(playerPos.X, 0, playerPos.Z)).Length();
                    // Collision uses ground distance: 3.6 m for a giant and 1.5 m for any other
                    // monster.
                    float collisionR = m.IsGiant ? 3.6f : 1.5f;
                    // There is no break, so the remaining monsters still update on this tick.
                    if (dist < collisionR) { isGameOver = true; }
                }
            }
        }

        /// <summary>
        /// Makes 24 sparks at the point, then takes one hit point from each standing monster in
        /// blast range.
        /// </summary>
        private void Detonate(Vec3 pos)
        {
            // Создание искр салюта
            for (int i = 0; i < 24; i++)
            {
                float a = (float)(rnd.NextDouble() * Math.PI * 2);
                float spd = 3f + (float)rnd.NextDouble() * 10f;
                // Horizontal speed is 3 to 13 in a random direction, and upward speed is 2 to 10.
                Vec3 vel = new Vec3((float)Math.Cos(a) * spd, 2f + (float)rnd.NextDouble() * 8f, (float)Math.Sin(a) * spd);
                Color pCol = (i % 2 == 0) ? Color.OrangeRed : Color.Gold;
                particles.Add(new ExplosionParticle(pos, vel, pCol));
            }

            // Урон монстрам в радиусе взрыва
            foreach (Monster m in monsters)
            {
                if (m.IsBlownUp) continue;
                // For Scale 1 the blast radius is 4.7 m. A direct hit lies within 1.5×Scale of
                // this centre, which is always less than 3.5 + 1.2×Scale, so an impact always does
                // damage.
                float targetRadius = 3.5f + 1.2f * m.Scale;
                Vec3 center = m.Position + new Vec3(0, 1.0f * m.Scale, 0);
                if ((pos - center).Length() <= targetRadius)
                {
                    m.CurrentHP -= 1;
                    m.HitFlash = 1.0f;
                    // Explode is called once HP is zero or below.
                    if (m.CurrentHP <= 0) m.Explode(rnd);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int w = ClientSize.Width;
            int h = ClientSize.Height;

            // The drawing order is road, firecrackers, monsters, sparks, then HUD, so each layer
            // is painted over the ones before it.
            Renderer3D.DrawRoad(g, playerPos, playerYaw, w, h);

            // Рисуем петарды
            foreach (var fi in roadPickups) Renderer3D.DrawFirecracker(g, fi.Position, fi.Phase, playerPos, playerYaw, w, h);
            foreach (var tf in thrown) Renderer3D.DrawFirecracker(g, tf.Position, tf.Spin, playerPos, playerYaw, w, h);

            // Монстры сортируются по глубине (дальние первые)
            monsters.Sort((a, b) => (b.Position - playerPos).Length().CompareTo((a.Position - playerPos).Length()));
            foreach (Monster m in monsters) Renderer3D.DrawMonster(g, m, playerPos, playerYaw, w, h);

            // Частицы
            foreach (var p in particles)
            {
                // A particle's Life, scaled by 5, is passed as the box's rotation.
                // It falls by 1.8 per second, so a particle lasts about 0.56 s.
                Renderer3D.DrawBox(g, p.Position, new Vec3(0.25f, 0.25f, 0.25f), p.Life * 5, p.Col, playerPos, playerYaw, w, h);
            }

            DrawHUD(g, w, h);
        }

        private void DrawHUD(Graphics g, int w, int h)
        {
            // Both fonts are created and disposed on every paint.
            using (Font hud = new Font("Consolas", 13, FontStyle.Bold))
            using (Font bigHud = new Font("Consolas", 26, FontStyle.Bold))
            {
                // Прицел по центру
                g.DrawEllipse(Pens.Lime, w / 2 - 8, h / 2 - 8, 16, 16);

                // Survival time is shown with one decimal place.
                g.DrawString($"ПЕТАРДЫ: {ammo}   |   ВРЕМЯ: {survivalTime:0.0} сек", hud, Brushes.Gold, 16, 16);
                g.DrawString("WASD - бег | Q/E или Стрелки - поворот (оглянуться!) | ЛКМ / ПРОБЕЛ - бросить петарду", hud, Brushes.LightGray, 16, h - 32);

                // Статус гигантского монстра
                foreach (var m in monsters)
                {
                    if (!m.IsGiant) continue;
                    float dist = (m.Position - playerPos).Length();
                    if (!m.IsBlownUp)
                    {
                        // The total of 30 is fixed text and isn't read from the monster.
                        string giantStatus = $"ГИГАНТ: {m.CurrentHP} / 30 петард  (Дистанция: {dist:0} м)";
                        g.DrawString(giantStatus, hud, Brushes.DeepSkyBlue, 16, 44);
                    }
                    else
                    {
                        // Shows 15 minus RebuildTimer, clamped so the countdown never goes below
                        // zero.
                        float timeLeft = Math.Max(0, 15f - m.RebuildTimer);
                        string giantStatus = $"ГИГАНТ РАЗОРВАН НА КУСКИ! Сборка через: {timeLeft:0.0} сек!";
                        g.DrawString(giantStatus, hud, Brushes.OrangeRed, 16, 44);
                    }
                }

                if (isGameOver)
                {
                    // Alpha 180 darkens the frame but leaves the scene visible under the message.
                    using (SolidBrush shadow = new SolidBrush(Color.FromArgb(180, 0, 0, 0)))
                        g.FillRectangle(shadow, 0, 0, w, h);
                    g.DrawString("ВАС СЪЕЛИ 8-ЛАПЫЕ МОНСТРЫ!", bigHud, Brushes.Red, w / 2 - 260, h / 2 - 40);
                    g.DrawString($"Вы продержались: {survivalTime:0.0} сек. Нажмите [R] для рестарта.", hud, Brushes.White, w / 2 - 250, h / 2 + 15);
                }
            }
        }
    }
}
