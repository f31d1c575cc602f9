// Stand-in for Cysharp's UniTask: an awaitable that already holds its loaded value.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask<T> : INotifyCompletion
    {
        readonly T result;
        public UniTask(T result) => this.result = result;
        public UniTask<T> GetAwaiter() => this;
        public bool IsCompleted => true;
        public T GetResult() => result;
        public void OnCompleted(Action continuation) => continuation();
    }
}
