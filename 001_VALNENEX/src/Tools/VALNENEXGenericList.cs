using System.Collections.Generic;

namespace VALNENEX.Tools
{
    /// <summary>
    /// MFC-style list. Adds just method Delete() to classic List&lt;&gt;,
    /// calling RemoveAt().
    /// It's easier to read for programmers with Delphi/Pascal lineage.
    /// </summary>
    public class VALNENEXGenericList<T> : List<T>
    {
        /// <summary>
        /// Identical to RemoveAt(), but nicer to read...
        /// </summary>
        public void Delete(int AIndex)
        {
            this.RemoveAt(AIndex);
        }
    }

}
