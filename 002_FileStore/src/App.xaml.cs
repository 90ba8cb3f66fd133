using System.Windows;

namespace FileStore
{
    /// <summary>
    /// App.xaml が生成されます。App.xaml.cs にメソッド、プロパティなどが保留されます。
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
