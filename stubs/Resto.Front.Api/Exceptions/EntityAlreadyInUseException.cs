// Заглушка API кассы iikoFront.
using System;

namespace Resto.Front.Api.Exceptions
{
    public class EntityAlreadyInUseException : Exception
    {
    }
}
