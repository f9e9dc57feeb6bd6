/*
 * Contract for signing in with a callback, signing out, and reading the current account.
 */
using System;

namespace Quarenia.GoogleServices
{
    public interface IGoogleService
    {
        GoogleAccount CurrentAccount { get; }
        void Login(Action callback);
        void Logout();
    }
}
