/*
 * Disposable delete operation that is either completed or rolled back.
 */
using System;

namespace Brisalia.Commons.IO
{
    public interface IDeleteTransaction : IDisposable
    {
        void Complete();
        void Rollback();
    }
}
