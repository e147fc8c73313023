namespace galdeVel
{
}
