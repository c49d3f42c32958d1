/*
 * Contract exposing a read-only flag telling whether the implementer is a master page.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Reflection.Emit;
using ObleLix.clases;
using static Xamarin.Forms.Application;

using Application = Xamarin.Forms.Application;





namespace ObleLix.Forms.Navigators
{
    public interface IMaster{
        bool IsMasterPage { get; }

    }
}
