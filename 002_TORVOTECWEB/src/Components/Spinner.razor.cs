using Radzen;
using Microsoft.AspNetCore.Components;
namespace TORVOTEC.WEB.Components
{
    public partial class Spinner : ComponentBase
    {
        
    }
}
