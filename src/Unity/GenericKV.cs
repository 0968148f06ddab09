/*
 * Plain holders of two, three or four settable values. Each larger holder inherits the smaller
 * one, so a three-value GenericKV can be used wherever a two-value one is expected.
 */
namespace Beldevo.Year_2021_Rep.Unity
{
    public class GenericKV<T1, T2>
    {
        public GenericKV(T1 key1, T2 key2)
        {
            Key1 = key1;
            Key2 = key2;
        }

        public T1 Key1 { get; set; }

        public T2 Key2 { get; set; }
    }

    public class GenericKV<T1, T2, T3> : GenericKV<T1, T2>
    {
        public GenericKV(T1 key1, T2 key2, T3 key3) : base(key1, key2)
        {
            Key3 = key3;
        }

        public T3 Key3 { get; set; }
    }

    public class GenericKV<T1, T2, T3, T4> : GenericKV<T1, T2, T3>
    {
        public GenericKV(T1 key1, T2 key2, T3 key3, T4 key4) : base(key1, key2, key3)
        {
            Key4 = key4;
        }

        public T4 Key4 { get; set; }
    }
}
