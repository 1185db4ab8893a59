using System;
using System.Threading.Tasks;
using CPF;
using CPF.Cef;

namespace LRCJQ
{
    public class MyCpfCefLoadHandler : CpfCefLoadHandler
    {
        public bool isComplete = false;
        bool loading = false;

        /// <summary>
        /// Async void: callers observe completion only by polling isComplete, never by awaiting
        /// this method.
        /// </summary>
        protected override async void OnLoadingStateChange(CefBrowser browser, bool isLoading, bool canGoBack, bool canGoForward)
        {
            loading = isLoading;
            if (isLoading)
            {
                isComplete = false;
                return;
            }
            // Roughly 100 ms grace after loading stops before isComplete is set, unless another load
            // has started meanwhile.
            await Task.Run(async () =>
            {
                await Task.Delay(100);
            });
            
            isComplete = !loading;
        }
    }
}
