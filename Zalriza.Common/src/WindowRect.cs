/*
 * Window bounds kept as four edges; the width is Right minus Left, and the height is Bottom minus
 * Top.
 */
using System.Security.Cryptography;

namespace Zalriza.Common
{
    /// <summary> 
    /// 窗体区域  
    /// </summary> 
    public struct WindowRect
    {
        public int Left;    //左位置  
        public int Top;     //上位置  
        public int Right;   //右位置  
        public int Bottom;  //底部位置 
    }

}
