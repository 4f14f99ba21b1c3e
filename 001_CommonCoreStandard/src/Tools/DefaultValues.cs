using Xamarin.Forms;

namespace Common.CoreStandard.Tools
{
    /// <summary>
    /// Этот класс сделан для хранения статического граничного рсстояния, которое устанавливается
    /// внутри свойства DefaultThickness. Когда это свойство вызывается первый раз, то граничное расстояние устанавливается
    /// при значении по умолчанию. Сделано для того чтобы в каждом окне не пишать платформозависимую часть кода. 
    /// </summary>
    public static class DefaultValues
    {
        private static Thickness? _defaultThickness;

        public static Thickness DefaultThickness
        {
            // Cached after the first read: 20 top on every platform but UWP, 0 on UWP.
            get { return _defaultThickness ?? (_defaultThickness = 
                    new Thickness(0, Device.RuntimePlatform == Device.UWP ? 0 : 20, 0, 0)).Value; }
        }
    }
}
