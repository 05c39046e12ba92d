namespace cyravik.Admin.Logic.ProductClient
{
}
