namespace Kirurobo
{
}
