namespace Lorvobex.CMS {
}
