/*
 * Factory contract that creates a WPF Window on request.
 */
using System.Windows;

namespace Breeze2.ViewModels {
    public interface IWindowService {
        Window CreateWindow();
    }
}
