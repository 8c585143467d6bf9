// Stand-in for the DentalConfig library's ExceptionHelper, written from this program's calls.
using System;
using System.Text;

namespace DentalConfig.Utils
{
    public static class ExceptionHelper
    {
        public static string GetExceptionMessageIncludingInnerExceptions(this Exception e)
        {
            var text = new StringBuilder();
            for (var current = e; current != null; current = current.InnerException)
            {
                if (text.Length > 0)
                    text.Append(" ---> ");
                text.Append(current.Message);
            }
            return text.ToString();
        }
    }
}
