namespace CatiaAider.Modules.GearDesignModule.Models
{
    /// <summary>
    /// 치차 작성에 필요한 사용자 입력값을 담는 모델.
    /// </summary>
    public class GearInput
    {
        /// <summary>
        /// Setters accept any value without range or sign checks; a new instance starts at 25
        /// teeth, shift 0.34 and width 40.
        /// </summary>
        private int _z = 25;
        /// <summary>잇수 Z</summary>
        public int Z
        {
            get => _z;
            set => _z = value;
        }

        private double _x = 0.34;
        /// <summary>전위계수 X</summary>
        public double X
        {
            get => _x;
            set => _x = value;
        }

        private double _b = 40;
        /// <summary>폭 B</summary>
        public double B
        {
            get => _b;
            set => _b = value;
        }

        /// <summary>
        /// Kept as raw text; nothing in this class parses or checks the number or the unit.
        /// </summary>
        private string _rotation = "360 deg";
        /// <summary>회전량 ("360 deg" 형식)</summary>
        public string Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }
    }
}
