/*
 * Declares three zipping settings with explicit integer values 0, 1 and 2.
 */
namespace NetworkLayer.Comm {
    public enum VNWZipping { Never = 0, Always = 1, Auto = 2 }
}
