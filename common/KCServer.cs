namespace KCServer
{
}
