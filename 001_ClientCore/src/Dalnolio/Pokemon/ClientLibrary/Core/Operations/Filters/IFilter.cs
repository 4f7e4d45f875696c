/*
 * Contract for filters that return a new List chosen from any sequence.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters {
    public interface IFilter<T> {
        List<T> Filter(IEnumerable<T> datas);
    }
}
