// Small helpers: time sentinel, team colours, id encryption, the fog-of-war revealer interface.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace TanksMP
{
    public static class dmTimeCode
    {
        // "roundtime"/"starttime" 값: 숨기고 멈춤 (실제 카운트다운은 0 이상)
        public const int hideAndStopTime = -1;
    }

    public static class dmHexColors
    {
        public static Color GetColor(dmColor c)
        {
            return c == dmColor.red ? new Color(0.91f, 0.26f, 0.24f, 1f) : new Color(0.20f, 0.48f, 0.93f, 1f);
        }
    }

    public static class dmEncrypt
    {
        // 결정적: 같은 입력은 항상 같은 결과 (key 로 반복한 SHA-256, hex)
        public static string Encrypt(string text, int key)
        {
            byte[] data = Encoding.UTF8.GetBytes(key + ":" + text);
            using (SHA256 sha = SHA256.Create())
            {
                for (int i = 0; i < key; i++) data = sha.ComputeHash(data);
            }
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    // 시야 범위를 바꾸는 것 (Player 가 구현)
    public interface RevealerScript
    {
        void ChangeRange(float range);
    }
}
