/*
 * Holds one int in a reference type, so every holder shares one mutable value.
 */
namespace ETModel {
    public class IInt
    {
        public int num;
    }
}
