using System;
using System.Collections.Generic;
using Jalmebex.PhonoWriter.Shared.Classes;

namespace Jalmebex.PhonoWriter.Shared.Managers
{
    /// <summary>
    /// Gathers the events of every text provider; the current provider is the one that spoke last.
    /// </summary>
    public class TextProvidersManager
    {
        private readonly List<ITextProvider> _providers = new List<ITextProvider>();

        public event EventHandler<TextFoundArgs> TextFound;
        public event EventHandler<SeparatorFoundArgs> SeparatorFound;
        public event EventHandler PunctuationFound;

        public ITextProvider CurrentProvider { get; private set; }

        public void RegisterProvider(ITextProvider provider)
        {
            _providers.Add(provider);
            CurrentProvider ??= provider;

            provider.TextFound += (sender, e) => TextFound?.Invoke(MakeCurrent(provider), e);
            provider.SeparatorFound += (sender, e) => SeparatorFound?.Invoke(MakeCurrent(provider), e);
            provider.PunctuationFound += (sender, e) => PunctuationFound?.Invoke(MakeCurrent(provider), e);
        }

        public void BlockKeys(List<int> keys)
        {
            _providers.ForEach(p => p.BlockKeys(keys));
        }

        public void UnblockKeys(List<int> keys)
        {
            _providers.ForEach(p => p.UnblockKeys(keys));
        }

        private ITextProvider MakeCurrent(ITextProvider provider)
        {
            CurrentProvider = provider;
            return provider;
        }
    }
}
