// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): values kept XOR-ed with a per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class ObscuredKeys
    {
        static int seed = 0x5A17;
        internal static int Next() { seed = unchecked(seed * 1103515245 + 12345); return (seed >> 8) | 1; }
    }

    [Serializable]
    public struct ObscuredInt : IFormattable
    {
        int key, hidden;
        ObscuredInt(int value) { key = ObscuredKeys.Next(); hidden = value ^ key; }
        int Value => hidden ^ key;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.Value;
        public static ObscuredInt operator ++(ObscuredInt o) => new ObscuredInt(o.Value + 1);
        public static ObscuredInt operator --(ObscuredInt o) => new ObscuredInt(o.Value - 1);

        public override string ToString() => Value.ToString();
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IFormattable
    {
        int key, hidden;
        ObscuredFloat(float value) { key = ObscuredKeys.Next(); hidden = BitConverter.SingleToInt32Bits(value) ^ key; }
        float Value => BitConverter.Int32BitsToSingle(hidden ^ key);

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat o) => o.Value;
        public static ObscuredFloat operator ++(ObscuredFloat o) => new ObscuredFloat(o.Value + 1);
        public static ObscuredFloat operator --(ObscuredFloat o) => new ObscuredFloat(o.Value - 1);

        public override string ToString() => Value.ToString();
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public sealed class ObscuredString
    {
        readonly char key;
        readonly char[] hidden;
        ObscuredString(string value)
        {
            key = (char)(ObscuredKeys.Next() & 0x7FFF | 1);
            hidden = value.ToCharArray();
            for (int i = 0; i < hidden.Length; i++) hidden[i] ^= key;
        }
        string Value
        {
            get { var c = (char[])hidden.Clone(); for (int i = 0; i < c.Length; i++) c[i] ^= key; return new string(c); }
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString o) => o?.Value;

        public override string ToString() => Value;
    }
}
