// Stand-in for Unity IAP's receipt-validation namespace, which IAPManager imports but does not use.
namespace UnityEngine.Purchasing.Security
{
    // A namespace only exists when it holds a type; this one keeps `using UnityEngine.Purchasing.Security;` compiling.
    internal static class NamespacePlaceholder { }
}
