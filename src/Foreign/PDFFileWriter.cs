using System.Security.Principal;
using Selvinex.Foreign.PdfFileWriter;

namespace Selvinex.Foreign
{
}
