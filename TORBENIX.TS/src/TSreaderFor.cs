/*
 * Four reader purposes; OpenFileInstance passes the value on to the new reader.
 */
namespace TORBENIX.TS
{
    public enum TSreaderFor { Default, GUI, Error, Export }
}
