/*
 * BML key codes with fixed integer values, so the stored or compared numbers themselves matter.
 */
namespace Ixtevik.DTV_X.ViewModel {
    public enum BmlKeyCode {
        None = 0,        // なし
        Up = 1,           // ↑
        Down = 2,           // ↓
        Left = 3,           // ←
        Right = 4,           // →
        /// <summary>
        /// Number keys start at 5, so KeyN equals N plus 5; for example, Key7 is 12 and Key12 is
        /// 17.
        /// </summary>
        Key0 = 5,           // 0
        Key1 = 6,           // 1
        Key2 = 7,           // 2
        Key3 = 8,           // 3
        Key4 = 9,           // 4
        Key5 = 10,          // 5
        Key6 = 11,          // 6
        Key7 = 12,          // 7
        Key8 = 13,          // 8
        Key9 = 14,          // 9
        Key10 = 15,          // 10
        Key11 = 16,          // 11
        Key12 = 17,          // 12
        Enter = 18,          // Enter
        Back = 19,           // Back
        Data = 20,           // ＤＡＴＡ
        Blue = 21,           // 青  
        Red = 22,           // 赤
        Green = 23,           // 緑
        Yellow = 24,           // 黄
        /// <summary>
        /// Bookmark sits at 100, outside the unbroken run from 0 to 24, so a range check that ends
        /// at Yellow leaves it out.
        /// </summary>
        Bookmark = 100           // しおり
    }
}
